/*
 * PlayMaker action that, on state entry, clears all data held by the injected context service and
 * then finishes at once.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel ContextService")]
    [HutongGames.PlayMaker.Tooltip("Clear all data from context")]
    public class ContextClear : ContextFsmStateAction
    {
        public override void ExecuteContextOperation()
        {
            ContextService.Clear();
            Finish();
        }
    }
}
