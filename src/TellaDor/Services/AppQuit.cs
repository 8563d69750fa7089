using System;
using System.Collections;
using UnityEngine;

namespace TellaDor.Services
{
    public static class AppQuit
    {
        /// <summary>
        /// At the end of the frame, starts the program again and quits this instance. The coroutine
        /// service runs it, so the caller may finish before.
        /// </summary>
        public static void RestartApp(ICoroutineService coroutineService)
        {
            coroutineService.StartCoroutine(Restart());
        }

        private static IEnumerator Restart()
        {
            yield return new WaitForEndOfFrame();
            Application.OpenURL(Environment.ProcessPath);
            Application.Quit();
        }
    }
}
