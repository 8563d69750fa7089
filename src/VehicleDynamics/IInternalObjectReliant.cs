namespace VehicleDynamics
{
    /// <summary>
    /// A component that fetches an internal object (gearbox, retarder...) of the vehicle physics.
    /// </summary>
    public interface IInternalObjectReliant
    {
        void GetInternalObject();
    }
}
