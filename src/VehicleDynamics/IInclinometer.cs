/*
 * Reports the vehicle's roll and pitch, and a maximum for each.
 */
namespace VehicleDynamics
{
    public interface IInclinometer
    {
        float Rolling { get; }

        float Pitching { get; }

        float MaxRolling { get; }

        float MaxPitching { get; }
    }
}
