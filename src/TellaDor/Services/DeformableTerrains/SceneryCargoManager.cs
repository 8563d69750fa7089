using TellaDor.Services.Network;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    public interface ISceneryCargoManager
    {
        void InitializedByService(IDeformableTerrainsOperationsService service, INetworkMessageService netService, bool isServer);
        void Dispose();
    }

    /// <summary>
    /// The scenery's cargo, started by the deformable terrain service with the station's network and
    /// whether the station is the server, and let go when the service ends.
    /// </summary>
    public class SceneryCargoManager : MonoBehaviour, ISceneryCargoManager
    {
        public IDeformableTerrainsOperationsService Service { get; private set; }
        public INetworkMessageService NetService { get; private set; }
        public bool IsServer { get; private set; }

        public void InitializedByService(IDeformableTerrainsOperationsService service, INetworkMessageService netService, bool isServer)
        {
            Service = service;
            NetService = netService;
            IsServer = isServer;
        }

        public void Dispose()
        {
            Service = null;
            NetService = null;
        }
    }
}
