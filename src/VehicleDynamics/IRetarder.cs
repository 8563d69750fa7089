/*
 * Retarder torque limits, with a flag saying whether settings exist.
 */
namespace VehicleDynamics
{
    public interface IRetarder
    {
        bool HasSettings { get; }

        float MaxTorque { get; set; }

        float PeakTorque { get; set; }
    }
}
