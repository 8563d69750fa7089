namespace TellaDor.HUD
{
    /// <summary>
    /// A HUD screen: the parent of the panel handlers, holding the data bus they read.
    /// </summary>
    public interface IHScreen
    {
        DataBus DataBus { get; }
    }
}
