/*
 * PlayMaker action that, on state entry, reads the string configuration value for
 * configurationKey, stores it in an FSM string variable and finishes.
 */
using HutongGames.PlayMaker;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Kestrel Configuration")]
    public class GetConfigurationValueAction : BaseConfigurationAction
    {
        public string configurationKey;
        public FsmString storeConfigurationValueIn;


        public override void OnEnter()
        {
            this.storeConfigurationValueIn.Value = this.Configuration.GetStrValue(this.configurationKey);
            this.Finish();
        }
    }
}
