/*
 * PlayMaker action that branches an FSM on replay mode. It sends IsReplayEvent when the injected
 * simulator modes report replay and IsNotReplayEvent otherwise, so exactly one event fires on each
 * state entry.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel Configuration")]
    public class IsReplayAction : FsmStateAction
    {
        [Zenject.Inject]
        private TellaDor.SimulatorModes.ISimulatorModes simMode;
        public FsmEvent IsReplayEvent;
        public FsmEvent IsNotReplayEvent;

        public override void OnEnter()
        {
            if (this.simMode.IsReplayMode())
            {
                base.Fsm.Event(this.IsReplayEvent);
            }

            else
            {
                base.Fsm.Event(this.IsNotReplayEvent);
            }
                
            this.Finish();
        }
    }
}
