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
        private IDeformableTerrainsOperationsService _service;
        private INetworkMessageService _netService;

        public bool IsServer { get; private set; }

        public void InitializedByService(IDeformableTerrainsOperationsService service, INetworkMessageService netService, bool isServer)
        {
            _service = service;
            _netService = netService;
            IsServer = isServer;
        }

        public void Dispose()
        {
            _service = null;
            _netService = null;
        }
    }
}
