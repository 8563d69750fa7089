// Stand-in for the engine's (Unity's) Application.OpenURL: the file or address that the program asks
// the system to open is recorded, not opened, so that a run can see it. EngineLoop.Reset forgets it
// and the quit request.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Application
    {
        public static List<string> OpenedURLs { get; } = new List<string>();

        public static void OpenURL(string url) => OpenedURLs.Add(url);

        internal static void ResetRequests()
        {
            OpenedURLs.Clear();
            QuitRequested = false;
        }
    }
}
