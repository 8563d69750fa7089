using UnityEngine;

namespace VehicleDynamics
{
    public interface IVehicleService
    {
        VehicleInstance MainVehicle { get; }
    }

    /// <summary>
    /// A vehicle as the vehicle service holds it: its dynamics (its Vehicle start component) and,
    /// through them, the transform that places it.
    /// </summary>
    public class VehicleInstance
    {
        public VehicleInstance(Vehicle vehicle)
        {
            Dynamics = new VehicleInstanceDynamics(vehicle);
        }

        public VehicleInstanceDynamics Dynamics { get; }
    }

    public class VehicleInstanceDynamics
    {
        public VehicleInstanceDynamics(Vehicle vehicle)
        {
            VehicleTransform = new VehicleTransform(vehicle.transform);
        }

        public VehicleTransform VehicleTransform { get; }
    }

    public class VehicleTransform
    {
        public VehicleTransform(Transform transform)
        {
            Transform = transform;
        }

        public Transform Transform { get; }
    }
}
