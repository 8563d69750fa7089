using System.Collections.Generic;

namespace TellaDor.Services.ContextServiceSpace
{
    /// <summary>
    /// The parameters the current exercise was started with, by name.
    /// </summary>
    public class ExerciseParameters : Dictionary<string, string>
    {
    }
}
