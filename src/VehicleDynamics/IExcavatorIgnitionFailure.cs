/*
 * Reports an ignition failure by cause and blocked state; accelValue defaults to 0.
 */
namespace VehicleDynamics
{
    public interface IExcavatorIgnitionFailure
    {
        void SetIgnitionFailure(ExcavatorIgnitionFailure.Cause cause, bool isBlocked, float accelValue = 0f);
    }
}
