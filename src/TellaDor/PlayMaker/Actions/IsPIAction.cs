/*
 * PlayMaker action that sends IsPIEvent in instructor mode and IsNotPiEvent in simulation mode,
 * then finishes. The two checks are independent, so in any other mode neither event is sent.
 */
using HutongGames.PlayMaker;
using TellaDor.SimulatorModes;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel Configuration")]
    public class IsPIAction : FsmStateAction

    {
        [Zenject.Inject]
        private ISimulatorModes mode;
        public FsmEvent IsPIEvent;
        public FsmEvent IsNotPiEvent;
        public override void OnEnter()
        {
            if (this.mode.IsInstructorMode())
            {
                base.Fsm.Event(this.IsPIEvent);
            }
            if (this.mode.IsSimulationMode())
            {
                base.Fsm.Event(this.IsNotPiEvent);
            }
            this.Finish();
        }
    }
}
