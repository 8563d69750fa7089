using System.Collections.Generic;
using TellaDor.Services.ContextServiceSpace;

namespace TellaDor.Services
{
    /// <summary>
    /// The data shared between the screens of an exercise: named variables (such as ExerciseID and
    /// SessionID), the exercise configuration, its original parameters and its statistics.
    /// </summary>
    public interface IContextService
    {
        Dictionary<string, object> Variables { get; }
        IExerciseConfiguration CurrentExerciseConfiguration { get; set; }
        ExerciseParameters OriginalExerciseParameteres { get; set; }
        ExerciseStatistics CurrentExerciseStatistics { get; set; }

        void ClearVariable(string name);
        void Clear();
    }
}
