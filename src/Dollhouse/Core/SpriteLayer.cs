namespace Dollhouse.Core
{
    /// <summary>
    /// The sorting layers, named as the engine names them and numbered in the engine's order, so
    /// (byte)layer indexes IRequireOrderAndLayerUpdate.sortingLayerIdentifiers.
    /// </summary>
    public enum SpriteLayer : byte
    {
        S_DRAGGABLE,
        S_INTERACTIVE,
        L_INTERACTIVE,
        FOREGROUND,
        BACKGROUND,
        Background,
        BottomMenu,
        Default,
        Floor1,
        Interactive,
        Middle,
        MotionLayer,
    }
}
