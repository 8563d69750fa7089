using UnityEngine;

namespace TellaDor.Core
{
    public delegate void ServiceReady(MonoService service);

    public delegate void ServiceInitializationFailed(MonoService service);

    /// <summary>
    /// Base of the services that live on a scene object. A service names itself, says whether it is
    /// ready and raises OnServiceReady or OnServiceFailed when its initialisation ends.
    /// </summary>
    public abstract class MonoService : MonoBehaviour
    {
        public abstract string ServiceName { get; }

        public bool IsServiceReady { get; protected set; }

        public abstract event ServiceReady OnServiceReady;
        public abstract event ServiceInitializationFailed OnServiceFailed;
    }
}
