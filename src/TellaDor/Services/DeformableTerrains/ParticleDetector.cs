/*
 * Tracks a volume of particles credited to a box collider and reports it as mass through
 * OnMassVariation. Callers add volume with ChangeVolume or set it through SetMass. A coroutine
 * started in OnEnable runs after each physics step; when gatherVolume and
 * resetVolumeEveryFixedUpdate are both set, it zeroes the volume and keeps the old value in
 * _previousVolume. Update raises OnMassVariation at most once per frame, and only after a change
 * has been flagged.
 */
using System.Collections;
using UnityEngine;
using Obi;

namespace TellaDor.Services.DeformableTerrains
{
    [RequireComponent(typeof(ObiCollider))]
    [RequireComponent(typeof(BoxCollider))]
    public class ParticleDetector : MonoBehaviour
    {

        public delegate void MassVariation(float val);
        /// <summary>
        /// Starts with an empty handler so Update can raise it without a null check.
        /// </summary>
        public event MassVariation OnMassVariation = (a) => { };
        [Tooltip("Every particle it touches will be destroyed")] public bool destroyParticlesOnContact = false;
        [Tooltip("It will gather any volume information of the particles inside it")] public bool gatherVolume = false;
        [Tooltip("The volume will be reset to 0 every fixed update, useful to know the current volume inside the collider")] public bool resetVolumeEveryFixedUpdate = true;
        [Tooltip("Debug functionality. Prints on console the current volume in the counter.")] [SerializeField] public bool printDebugInfo = false;
        [HideInInspector]public float density = 1;

        private float _volume;
        private float _previousVolume;
        private bool volumeHasChanged;
        private Coroutine _endOfFrameRoutine;

        public float Volume { get { return _volume; } }
        public float Mass { get { return _volume * density; } }

        void OnEnable()
        {
            // With neither option set there is nothing to do, so the component turns itself off
            // before any coroutine starts.
            if(!destroyParticlesOnContact && !gatherVolume)
            {
                Debug.LogWarning("Particle Container component on object " + gameObject.name + " will do nothing with these settings. Disabling!");
                this.enabled = false;
                return;
            }
            _endOfFrameRoutine = StartCoroutine(EndOfFrameActions());
        }

        public void ResetVolume()
        {
            // Keeps the pre-reset value so Update still reports the last measured volume rather
            // than zero.
            _previousVolume = _volume;
            _volume = 0f;
            volumeHasChanged = true;
        }

        public void ChangeVolume(float volumeOffset)
        {
            // Offsets that arrive while the component is disabled are dropped.
            if (!this.enabled)
            {
                return;
            }
            _volume += volumeOffset;
            volumeHasChanged = true;
        }

        public void SetMass(float newMass)
        {
            // An absolute mass would be wiped by the next per-step reset, so it is refused in that
            // mode. Otherwise, newMass 6 with density 2 sets a volume of 3.
            if (resetVolumeEveryFixedUpdate)
            {
                Debug.LogWarning("Do not use This method if you are calculating the volume inside a trigger every frame");
                return;
            }
            else
            {
                _volume = newMass/density;
                volumeHasChanged = true;
            }
        }

        IEnumerator EndOfFrameActions()
        {
            while (true)
            {
                yield return new WaitForFixedUpdate();
                // _previousVolume only changes in ResetVolume, so this compares against the value
                // saved at the last reset.
                if(printDebugInfo && (gatherVolume && _previousVolume != _volume))
                {
                    Debug.Log(_volume);
                }
                if (gatherVolume)
                {
                    if (resetVolumeEveryFixedUpdate)
                    {
                        ResetVolume();
                    }

                }
            }
        }

        void Update()
        {
            if (volumeHasChanged)
            {
                // Reports the larger of the previous and current volume times density. After a
                // reset with previous 4, current 0 and density 1.5, the event gets 6.
                OnMassVariation(Mathf.Max(_previousVolume, _volume) * density);
                volumeHasChanged = false;
            }
        }

        void OnDisable()
        {
            if (_endOfFrameRoutine != null)
            {
                StopCoroutine(_endOfFrameRoutine);
                _endOfFrameRoutine = null;
            }
        }
    }
}
