/*
 * PlayMaker action that, on state entry, passes the injected coroutine service to
 * AppQuit.RestartApp and then finishes.
 */
using TellaDor.Services;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Restart")]
    [HutongGames.PlayMaker.Tooltip("Restart Simulation")]
    public class RestartSimAction : HutongGames.PlayMaker.FsmStateAction
    {
        [Zenject.Inject]
        private ICoroutineService coroutineService;

        public override void OnEnter()
        {
            base.OnEnter();
            AppQuit.RestartApp(coroutineService);
            this.Finish();
        }
    }
}
