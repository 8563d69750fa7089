namespace VehicleDynamics
{
    /// <summary>
    /// An interior component of a vehicle; the Vehicle finds those on its game object by this type.
    /// </summary>
    public interface IComponent
    {
    }
}
