/*
 * A vehicle component whose heavy load mode is switched on or off.
 */
namespace VehicleDynamics
{
    public interface IHeavyLoadMode : IComponent
    {
        bool IsActive { get; }

        void SetActive(bool _enable);
    }
}
