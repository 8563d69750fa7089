/*
 * A vehicle component that reports whether its hydraulics are prelubricating.
 */
namespace VehicleDynamics
{
    public interface IHydraulicsPrelubrication : IComponent
    {
        bool IsPrelubricating { get; }
    }
}
