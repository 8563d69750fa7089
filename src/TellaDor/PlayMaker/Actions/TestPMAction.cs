/*
 * PlayMaker action that logs each lifecycle call to the Unity console. It never calls Finish, so
 * OnUpdate logs every frame while its state is active.
 */
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Kestrel Test")]
    public class TestPMAction : HutongGames.PlayMaker.FsmStateAction
    {
        public override void Awake()
        {
            base.Awake();
            Debug.Log("Awake");
        }

        public override void OnEnter()
        {
            base.OnEnter();
            Debug.Log("OnEnter");
        }

        public override void OnUpdate()
        {
            Debug.Log("OnUpdate");
        }


    }
}
