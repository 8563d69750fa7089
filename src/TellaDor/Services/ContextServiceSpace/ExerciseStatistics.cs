using System.Collections.Generic;

namespace TellaDor.Services.ContextServiceSpace
{
    /// <summary>
    /// The results of the current exercise, by name.
    /// </summary>
    public class ExerciseStatistics : Dictionary<string, string>
    {
    }
}
