// Stand-in for PlayMaker's state machine (HutongGames.PlayMaker.Fsm) and its host component
// (PlayMakerFSM): states hold actions; entering a state enters its actions in order; the host wakes
// the actions and enters the first state at its start and updates the active state each frame.
// Fsm.Event records each event sent, so that a run can read it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        public string Name { get; }
        public FsmStateAction[] Actions { get; }

        public FsmState(string name, params FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions;
        }

        /// <summary>A state is finished when each of its actions has called Finish.</summary>
        public bool Finished => Actions.All(a => a.Finished);
    }

    public class Fsm
    {
        public FsmState[] States { get; }
        public FsmState ActiveState { get; private set; }
        public List<FsmEvent> SentEvents { get; } = new List<FsmEvent>();

        public Fsm(params FsmState[] states)
        {
            States = states;
        }

        /// <summary>Wakes every action once, then enters the first state.</summary>
        public void Start()
        {
            foreach (FsmStateAction action in States.SelectMany(s => s.Actions))
            {
                action.Fsm = this;
                action.Awake();
            }
            SetState(States[0].Name);
        }

        public void SetState(string name)
        {
            ActiveState = States.First(s => s.Name == name);
            foreach (FsmStateAction action in ActiveState.Actions)
            {
                action.Finished = false;
                action.OnEnter();
            }
        }

        /// <summary>Updates the active state's actions that have not finished.</summary>
        public void Update()
        {
            foreach (FsmStateAction action in ActiveState.Actions.Where(a => !a.Finished).ToList()) action.OnUpdate();
        }

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) SentEvents.Add(fsmEvent);
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public HutongGames.PlayMaker.Fsm Fsm;

    private void Start() => Fsm.Start();

    private void Update() => Fsm.Update();
}
