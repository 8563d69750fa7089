using TellaDor.Services;
using TellaDor.Services.ContextServiceSpace;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// What the exercise confirmation screen shows: the exercise configuration and its parameters.
    /// </summary>
    public class HUDExerciseConfirmScreenData : ScriptableObject
    {
        public IExerciseConfiguration ExerciseConfiguration;
        public ExerciseParameters Params;
    }
}
