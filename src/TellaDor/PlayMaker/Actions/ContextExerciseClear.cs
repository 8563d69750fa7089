/*
 * PlayMaker action that resets the exercise state on state entry and then finishes. It clears the
 * training manager, empties the current exercise statistics and drops them, and removes the
 * ExerciseID and SessionID context variables.
 */
using HutongGames.PlayMaker;
using TellaDor.Services.TrainingManager;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel ContextService")]
    [HutongGames.PlayMaker.Tooltip("Clear exercise stored in context")]
    public class ContextExerciseClear : ContextFsmStateAction
    {
        [Zenject.Inject]
        ITrainingManagerGlobalService tmService;

        public override void ExecuteContextOperation()
        {
            tmService.Clear();
            // The null-conditional call lets this run when no statistics are stored; the reference
            // is set to null either way.
            ContextService.CurrentExerciseStatistics?.Clear();
            ContextService.CurrentExerciseStatistics = null;
            ContextService.ClearVariable("ExerciseID");
            ContextService.ClearVariable("SessionID");
            Finish();
        }
    }
}
