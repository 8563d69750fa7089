/*
 * Keeps the ignition blocked for a prelubrication period while the key is at Ignite and the engine
 * is not running, then releases it. Update accumulates frame time up to timeToPrelubricate seconds
 * and registers itself as an ignition blocker. It removes itself once the time is reached, or when
 * the key leaves Ignite or the engine starts. Nothing runs until SetVehicle has resolved the
 * ignition controller and engine.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class HydraulicsPrelubrication : MonoBehaviour, IHydraulicsPrelubrication, IVehicleReliant
    {
        public float timeToPrelubricate = 6f;
        public bool IsPrelubricating { get; private set; }

        private IIgnitionController ignitionController;
        private IEngine engine;

        private bool _initialized;

        private bool isPrelubricating;
        private float prelubricationTime;

        public void SetVehicle(Vehicle vehicle)
        {
            ignitionController = vehicle.GetInteriorComponent<IIgnitionController>();
            engine = vehicle.GetInteriorComponent<IEngine>();
            _initialized = true;
        }

        void Update()
        {
            if (_initialized)
            {
                if (ignitionController.KeyStatus == IgnitionState.Ignite && !engine.IsWorking())
                {
                        if (prelubricationTime < timeToPrelubricate)
                        {
                            // If another blocker already holds the ignition, this object does not
                            // register, but its timer still advances.
                            if (!this.IsPrelubricating && !ignitionController.IsBlocked)
                            {
                                ignitionController.SetBlocked(this, true);
                                this.IsPrelubricating = true;
                            }

                            this.prelubricationTime += UnityEngine.Time.deltaTime;
                        }
                        else if (this.IsPrelubricating)
                        {
                            ignitionController.SetBlocked(this, false);
                            this.IsPrelubricating = false;
                        }
                }
                else
                {
                    if (this.IsPrelubricating)
                    {
                        ignitionController.SetBlocked(this, false);
                        this.IsPrelubricating = false;
                    }

                    // Resetting here makes every new ignition attempt wait the full period again.
                    this.prelubricationTime = 0f;
                }
            }
        }
    }
}
