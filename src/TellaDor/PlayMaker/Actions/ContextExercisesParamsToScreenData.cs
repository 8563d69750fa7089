/*
 * PlayMaker action that, on state entry, builds a new HUDExerciseConfirmScreenData from the
 * context's current exercise configuration and original parameters, stores it in an FSM object
 * variable and finishes.
 */
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.Services.ContextServiceSpace;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel ContextService")]
    [HutongGames.PlayMaker.Tooltip("Convert exercise parameters stored in context to screendata")]
    public class ContextExercisesParamsToScreenData : ContextFsmStateAction
    {
        /// <summary>
        /// Must be bound to an FSM object variable; it is overwritten with a newly created screen
        /// data instance on every state entry.
        /// </summary>
        public FsmObject ScreenDataContainer;

        public override void ExecuteContextOperation()
        {
            HUDExerciseConfirmScreenData screenData = ScriptableObject.CreateInstance<HUDExerciseConfirmScreenData>();
            screenData.ExerciseConfiguration = ContextService.CurrentExerciseConfiguration;
            screenData.Params = ContextService.OriginalExerciseParameteres;
            ScreenDataContainer.Value = screenData;
            Finish();
        }
    }
}
