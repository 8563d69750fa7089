namespace TellaDor.Services.Interop
{
    /// <summary>
    /// The result of a call to another process.
    /// </summary>
    public interface IInterOpResult
    {
    }
}
