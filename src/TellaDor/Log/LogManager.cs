using UnityEngine;

namespace TellaDor.Log
{
    /// <summary>
    /// Hands out the program's logger, which writes to the engine's log.
    /// </summary>
    public class LogManager
    {
        public static LogManager Instance { get; } = new LogManager();

        private readonly IExtendedLogger _logger = new EngineLogger();

        public IExtendedLogger GetLogger()
        {
            return _logger;
        }

        private class EngineLogger : IExtendedLogger
        {
            public void Log(string message)
            {
                Debug.Log(message);
            }
        }
    }
}
