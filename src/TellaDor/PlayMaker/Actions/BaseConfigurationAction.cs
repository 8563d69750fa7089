/*
 * Base for PlayMaker actions that receive an IConfiguration through Zenject property injection.
 */
using TellaDor.Configuration;

namespace TellaDor.PlayMaker.Actions
{
    public abstract class BaseConfigurationAction : HutongGames.PlayMaker.FsmStateAction
    {
        [Zenject.Inject]
        protected IConfiguration Configuration {get;set;}

    }
}
