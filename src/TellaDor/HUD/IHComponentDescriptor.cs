namespace TellaDor.HUD
{
    /// <summary>
    /// A component holding the images and texts of one panel part, beside the handler that drives them.
    /// </summary>
    public interface IHComponentDescriptor
    {
    }
}
