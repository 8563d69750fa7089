/*
 * Sets a hydraulic tracked controller's maximum track RPM to turtleRpm or RabbitRpm when the
 * shared Rabbit/Turtle mode changes. Unlike the wheeled version, it does not check the engine.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class TrackVehicleRabbitTurtleControl : MonoBehaviour, IRabbitTurtleControl, IVehiclePhysicsReliant
    {
        VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController vehicleController;
        public float turtleRpm = 7f;
        public float RabbitRpm = 14f;
        /// <summary>
        /// Defaults to Turtle, the first enum value, but no RPM is applied until a change. A first
        /// SetMode(Turtle) therefore does nothing.
        /// </summary>
        public RabbitTurtleControl.Mode CurrentMode { get; private set; }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            vehicleController = (VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController)vehiclebase;
        }
        public void SetMode(RabbitTurtleControl.Mode newMode)
        {
            var previousMode = CurrentMode;
            CurrentMode = newMode;
            if (previousMode != CurrentMode)
                OnModeChanged();
        }

        private void OnModeChanged()
        {
            if (CurrentMode == RabbitTurtleControl.Mode.Turtle)
            {
                vehicleController.maxTrackRpm = turtleRpm;
            }
            else
            {
                vehicleController.maxTrackRpm = RabbitRpm;
            }
        }
    }
}
