/*
 * Two speed limits, one with speed control on and one with it off, plus the switch itself.
 */
namespace VehicleDynamics
{
    public interface ISafetySpeedLimiter
    {
        float GetSpeedLimitWhenSpeedControlEnabled { get; }

        float GetSpeedLimitWhenSpeedControlDisabled { get; }

        bool IsSpeedControlEnabled { get; set; }
    }
}
