/*
 * Turns a wheeled controller's speed limiter on at turtleSpeedInKmH in Turtle mode and off in
 * Rabbit mode. Mode changes are ignored while the engine is not working.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class RabbitTurtleControl : MonoBehaviour, IRabbitTurtleControl, IVehiclePhysicsReliant
    {
        public enum Mode { Turtle, Rabbit }
        VehiclePhysics.VPVehicleController vehicleController;
        public float turtleSpeedInKmH = 25f;
        public Mode CurrentMode { get; private set; } = Mode.Rabbit;

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            vehicleController = (VehiclePhysics.VPVehicleController)vehiclebase;
            SetMode(Mode.Rabbit);
            // After this division the field holds the converted value, and each further call
            // divides it again.
            turtleSpeedInKmH /= 3.6f;
        }
        public void SetMode(Mode newMode)
        {
            if (!Utils.IsEngineWorking(vehicleController))
                return;
            var previousMode = CurrentMode;
            CurrentMode = newMode;
            // The limiter is touched only on an actual mode change.
            if (previousMode != CurrentMode)
                OnModeChanged();
        }

        private void OnModeChanged()
        {
            if (CurrentMode == Mode.Turtle)
            {
                vehicleController.speedControl.speedLimiter = true;
                vehicleController.speedControl.speedLimit = turtleSpeedInKmH;
            }
            else
            {
                vehicleController.speedControl.speedLimiter = false;
            }
        }
    }
}
