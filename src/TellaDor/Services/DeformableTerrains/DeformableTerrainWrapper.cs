/*
 * Registers the DeformableTerrain on the same GameObject with the terrain operations service for
 * the lifetime of a scene. Zenject calls Inject, which stores the service and subscribes this
 * component to the orchestrator's initialize and finalize steps. InitializeInScene then fetches
 * the terrain and registers it, and FinalizeInScene unregisters that same instance.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(MultiTag))]
    [RequireComponent(typeof(DeformableTerrain))]
    public class DeformableTerrainWrapper : MonoBehaviour, IInitializeInScene, IFinalizeInScene // Most of this should be on an abstract class but it does not work to inherit from a non MonoBehaviour class :(
    {
        /// <summary>
        /// Zenject runs this method during injection; the subscription is what makes the
        /// orchestrator call the two scene methods below.
        /// </summary>
        [Zenject.Inject]
        private void Inject(IOrchestrator orchestrator, IDeformableTerrainsOperationsService service)
        {
            _deformableTerrainService = service;
            SubscribeToFlow(orchestrator);
        }

        public void SubscribeToFlow(IOrchestrator orchestrator)
        {
            orchestrator.SubscribeInitializeInScene(this);
            orchestrator.SubscribeFinalizeInScene(this);
        }

        // INTERFACES IMPLEMENTATION


        public void InitializeInScene()
        {
            // Without an injected service the terrain is never registered; the service also
            // ignores the terrain if it is disabled.
            if (_deformableTerrainService == null)
            {
                Debug.LogError("Deformable Terrain Service is null. Terrain cannot be initialized");
                return;
            }

            _defTerrain = GetComponent<DeformableTerrain>();

            _deformableTerrainService.RegisterTerrain(_defTerrain);
        }

        public void FinalizeInScene()
        {
            _deformableTerrainService.UnregisterTerrain(_defTerrain);
        }

        [HideInInspector]
        public bool isInitialized = false;
        [HideInInspector]
        public int Id;
        private IDeformableTerrainsOperationsService _deformableTerrainService;
        private DeformableTerrain _defTerrain;
    }
}
