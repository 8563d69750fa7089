namespace VehicleDynamics
{
    /// <summary>
    /// A component that the Vehicle hands itself to at start, after the physics.
    /// </summary>
    public interface IVehicleReliant : IComponent
    {
        void SetVehicle(Vehicle vehicle);
    }
}
