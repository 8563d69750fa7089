/*
 * Base for the context PlayMaker actions. Zenject injects the context service and the
 * configuration, and OnEnter runs the subclass's ExecuteContextOperation, which must call Finish
 * itself.
 */
using HutongGames.PlayMaker;
using JetBrains.Annotations;
using TellaDor.Configuration;
using TellaDor.Log;
using TellaDor.Services;
using TellaDor.Services.Interop;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    public abstract class ContextFsmStateAction : FsmStateAction
    {
        [Inject]protected IContextService ContextService;
        [Inject]protected IConfiguration Configuration;

        protected IInterOpResult result;
        /// <summary>
        /// Each instance takes its logger from LogManager when it is constructed.
        /// </summary>
        protected IExtendedLogger logger = LogManager.Instance.GetLogger();

        public abstract void ExecuteContextOperation();

        public override void OnEnter()
        {
            ExecuteContextOperation();
        }
    }
}
