/*
 * PlayMaker action that empties and drops the current exercise statistics and removes SessionID.
 * Unlike ContextExerciseClear, it leaves ExerciseID and the training manager untouched.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel ContextService")]
    [HutongGames.PlayMaker.Tooltip("Clear exercise params from context")]
    public class ContextExerciseParamClear : ContextFsmStateAction
    {
        public override void ExecuteContextOperation()
        {
            ContextService.CurrentExerciseStatistics?.Clear();
            ContextService.CurrentExerciseStatistics = null;
            ContextService.ClearVariable("SessionID");
            Finish();
        }
    }
}
