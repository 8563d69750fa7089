using TellaDor.Services.ContextServiceSpace;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// What the exercise statistics screen shows.
    /// </summary>
    public class HUDExcerciseStatisticsScreenData : ScriptableObject
    {
        public ExerciseStatistics Stats;
    }
}
