/*
 * Registers the TerrainModifier on the same GameObject with the terrain operations service for the
 * lifetime of a scene. Injection stores the service and subscribes this component to the
 * orchestrator, which then calls InitializeInScene to register the modifier and FinalizeInScene to
 * unregister it.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(TerrainModifier))]
    public class TerrainModifierWrapper : MonoBehaviour, IInitializeInScene, IFinalizeInScene // Most of this should be on an abstract class but it does not work to inherit from a non MonoBehaviour class :(
    {
        /// <summary>
        /// Zenject runs this method during injection, so the orchestrator subscription happens as
        /// soon as the component is injected.
        /// </summary>
        [Zenject.Inject]
        private void Inject(IOrchestrator orchestrator, IDeformableTerrainsOperationsService deformableService)
        {
            _deformableTerrainService = deformableService;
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
            // Without a service the modifier is never registered; the service also ignores
            // disabled modifiers.
            if (_deformableTerrainService == null)
            {
                Debug.LogError("Deformable Terrain Service is null. This terrain modifier cannot be initialized");
                return;
            }

            _modifier = GetComponent<TerrainModifier>();

            _deformableTerrainService.RegisterTerrainModifier(_modifier);
        }

        public void FinalizeInScene()
        {
            _deformableTerrainService.UnregisterTerrainModifier(_modifier);
        }

        private IDeformableTerrainsOperationsService _deformableTerrainService;
        private TerrainModifier _modifier;
    }
}
