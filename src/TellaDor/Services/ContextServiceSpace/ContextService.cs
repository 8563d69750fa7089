using System.Collections.Generic;

namespace TellaDor.Services.ContextServiceSpace
{
    public class ContextService : IContextService
    {
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
        public IExerciseConfiguration CurrentExerciseConfiguration { get; set; }
        public ExerciseParameters OriginalExerciseParameteres { get; set; }
        public ExerciseStatistics CurrentExerciseStatistics { get; set; }

        public void ClearVariable(string name)
        {
            Variables.Remove(name);
        }

        /// <summary>
        /// Removes every variable and drops the exercise data. The statistics are emptied first, as
        /// screens may still refer to them.
        /// </summary>
        public void Clear()
        {
            Variables.Clear();
            CurrentExerciseStatistics?.Clear();
            CurrentExerciseStatistics = null;
            CurrentExerciseConfiguration = null;
            OriginalExerciseParameteres = null;
        }
    }
}
