/*
 * Binds the station's services in the Zenject container. The configuration comes from a settings
 * file; the mode, context and training services are plain classes; the rest are components found
 * under the installer's game object.
 */
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.ContextServiceSpace;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using TellaDor.Services.TrainingManager;
using TellaDor.SimulatorModes;
using UnityEngine;
using VehicleDynamics;
using Zenject;

namespace TellaDor
{
    /// <summary>
    /// The station's bindings: the configuration from the settings file (empty: the one that ships with
    /// the program), the plain services, and the service components that the scene holds under it.
    /// </summary>
    public class ServicesInstaller : MonoInstaller
    {
        public string settingsFile;

        public override void InstallBindings()
        {
            Container.Bind<IConfiguration>().FromInstance(string.IsNullOrEmpty(settingsFile) ? new FileConfiguration() : new FileConfiguration(settingsFile));
            // This binding is not AsSingle, unlike the two below, so each injection can get its
            // own ConfiguredSimulatorModes.
            Container.Bind<ISimulatorModes>().To<ConfiguredSimulatorModes>();
            Container.Bind<IContextService>().To<ContextService>().AsSingle();
            Container.Bind<ITrainingManagerGlobalService>().To<TrainingManagerGlobalService>().AsSingle();
            BindFromScene<ICoroutineService, CoroutineService>();
            BindFromScene<INetworkMessageService, NetworkMessageService>();
            BindFromScene<IDeformableTerrainsOperationsService, DeformableTerrainService>();
            BindFromScene<IVehicleService, VehicleService>();
            BindFromScene<IOrchestrator, Orchestrator>();
        }

        private void BindFromScene<TContract, TService>() where TService : MonoBehaviour, TContract
        {
            // Inactive children are searched too, so a disabled service component still gets
            // bound. A contract with no matching component is left unbound.
            TService service = GetComponentInChildren<TService>(true);
            if (service != null)
            {
                Container.Bind<TContract>().FromInstance(service);
            }
        }
    }
}
