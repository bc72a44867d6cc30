namespace Dollhouse.Core
{
    /// <summary>
    /// A manager asset driven by DHGameManager, which hands on its own Unity messages.
    /// </summary>
    public interface IManager
    {
        void HandleAwake();

        void HandleStart();

        void HandleUpdate();

        void HandleLateUpdate();

        void HandleDisable();
    }
}
