namespace TellaDor
{
    /// <summary>
    /// The scene's start and end: objects subscribe to be initialised once the services are, and
    /// finalised when the scene ends.
    /// </summary>
    public interface IOrchestrator
    {
        void SubscribeInitializeInScene(IInitializeInScene subscriber);
        void SubscribeFinalizeInScene(IFinalizeInScene subscriber);
    }

    public interface IInitializeInScene
    {
        void InitializeInScene();
    }

    public interface IFinalizeInScene
    {
        void FinalizeInScene();
    }
}
