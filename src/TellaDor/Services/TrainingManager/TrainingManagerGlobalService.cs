using System.Collections.Generic;

namespace TellaDor.Services.TrainingManager
{
    /// <summary>
    /// The training state kept across the exercise's screens, by name. Clear resets it.
    /// </summary>
    public class TrainingManagerGlobalService : ITrainingManagerGlobalService
    {
        public Dictionary<string, object> State { get; } = new Dictionary<string, object>();

        public void Clear()
        {
            State.Clear();
        }
    }
}
