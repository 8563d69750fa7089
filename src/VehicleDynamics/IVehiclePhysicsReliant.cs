namespace VehicleDynamics
{
    /// <summary>
    /// A component that the Vehicle hands the vehicle physics to at start.
    /// </summary>
    public interface IVehiclePhysicsReliant : IComponent
    {
        void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase);
    }
}
