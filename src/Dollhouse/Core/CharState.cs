namespace Dollhouse.Core
{
    /// <summary>
    /// The pose of a character.
    /// </summary>
    public enum CharState
    {
        Standing,
        Sitting,
        Sleeping,
    }
}
