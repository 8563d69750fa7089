namespace TellaDor.Services
{
    /// <summary>
    /// The configuration of the exercise being run, as the context holds it.
    /// </summary>
    public interface IExerciseConfiguration
    {
    }
}
