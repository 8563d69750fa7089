using System.Collections;
using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace TellaDor
{
    /// <summary>
    /// Starts the scene at the end of its first frame, once every object has run its own Start:
    /// first the services (the terrain service with the exercise's configuration), then the
    /// subscribers in the order they subscribed. When the scene ends it finalises the subscribers
    /// and then the services.
    /// </summary>
    public class Orchestrator : MonoBehaviour, IOrchestrator
    {
        [Inject] private IContextService _contextService = null;
        [Inject] private IDeformableTerrainsOperationsService _deformableTerrainsService = null;

        private readonly List<IInitializeInScene> _initializeSubscribers = new List<IInitializeInScene>();
        private readonly List<IFinalizeInScene> _finalizeSubscribers = new List<IFinalizeInScene>();
        private bool _initialized;

        public void SubscribeInitializeInScene(IInitializeInScene subscriber)
        {
            _initializeSubscribers.Add(subscriber);
        }

        public void SubscribeFinalizeInScene(IFinalizeInScene subscriber)
        {
            _finalizeSubscribers.Add(subscriber);
        }

        private IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();

            _deformableTerrainsService.InitializeInScene(_contextService.CurrentExerciseConfiguration);
            foreach (IInitializeInScene subscriber in _initializeSubscribers)
            {
                subscriber.InitializeInScene();
            }
            _initialized = true;
        }

        private void OnDestroy()
        {
            if (!_initialized)
            {
                return;
            }

            foreach (IFinalizeInScene subscriber in _finalizeSubscribers)
            {
                subscriber.FinalizeInScene();
            }
            _deformableTerrainsService.FinalizeInScene();
        }
    }
}
