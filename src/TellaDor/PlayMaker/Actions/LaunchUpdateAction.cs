/*
 * PlayMaker action that sets the user-level environment variable UserAuthorization to "True" and
 * then asks the application to quit.
 */
using System;
using TellaDor.Log;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Kestrel Update")]
    public class LaunchUpdateAction : HutongGames.PlayMaker.FsmStateAction
    {
        protected IExtendedLogger logger = LogManager.Instance.GetLogger();

        public override void OnEnter()
        {
            try
            {
                Environment.SetEnvironmentVariable("UserAuthorization", Boolean.TrueString, EnvironmentVariableTarget.User);                
            }
            catch
            {
                // A failed write is only logged with a fixed message; the quit below still
                // happens.
                this.logger.Log("Error: Environment.SetEnvironmentVariable(UserAuthorization, bool.TrueString, EnvironmentVariableTarget.User);");
            }
            Application.Quit();
            this.Finish();
        }
    }
}
