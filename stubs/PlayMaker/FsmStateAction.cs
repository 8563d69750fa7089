// Stand-in for PlayMaker (HutongGames.PlayMaker), the state-machine host: the action base class, the
// variables and events the actions use, and the attributes that describe an action.
using System;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }

        /// <summary>Set by Finish; a finished action is not updated until its state is entered again.</summary>
        public bool Finished { get; internal set; }

        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }

        public void Finish() => Finished = true;
    }

    public class FsmEvent
    {
        public string Name { get; }

        public FsmEvent(string name) { Name = name; }

        public override string ToString() => Name;
    }

    public class FsmString
    {
        public string Value { get; set; }
    }

    public class FsmObject
    {
        public UnityEngine.Object Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }
}
