/*
 * PlayMaker action that, on state entry, builds a new HUDExcerciseStatisticsScreenData holding the
 * context's current exercise statistics, stores it in an FSM object variable and finishes.
 */
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.Services.ContextServiceSpace;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel ContextService")]
    [HutongGames.PlayMaker.Tooltip("Convert exercise Statistics stored in context to screendata")]
    public class ContextExercisesStatisticsToScreenData : ContextFsmStateAction
    {
        public FsmObject ScreenDataContainer;

        public override void ExecuteContextOperation()
        {
            HUDExcerciseStatisticsScreenData screenData = ScriptableObject.CreateInstance<HUDExcerciseStatisticsScreenData>();
            // If the context holds no statistics, for example after a clear action, Stats is set
            // to null.
            screenData.Stats = ContextService.CurrentExerciseStatistics;
            ScreenDataContainer.Value = screenData;
            Finish();
        }
    }
}
