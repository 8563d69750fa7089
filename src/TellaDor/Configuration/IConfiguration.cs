namespace TellaDor.Configuration
{
    /// <summary>
    /// The station's settings, read by key.
    /// </summary>
    public interface IConfiguration
    {
        string GetStrValue(string key);
    }
}
