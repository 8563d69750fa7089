using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker
{
    /// <summary>
    /// Held beside the state machines under the scene context: when the context injects it, it injects
    /// the actions of every state machine under its game object from that container, since the context
    /// injects behaviours only and the actions read their services from the first OnEnter.
    /// </summary>
    public class FsmActionsInjector : MonoBehaviour
    {
        [Inject]
        private void InjectActions(DiContainer container)
        {
            foreach (PlayMakerFSM fsm in GetComponentsInChildren<PlayMakerFSM>(true))
                foreach (FsmState state in fsm.Fsm.States)
                    foreach (FsmStateAction action in state.Actions)
                        container.Inject(action);
        }
    }
}
