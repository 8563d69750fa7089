/*
 * Adds handbrake torque and an engaged flag to IBrakes.
 */
namespace VehicleDynamics
{
    public interface IExtendedBrakes : IBrakes
    {
        float NormalizedHandBrakeTorque { get; set; }

        bool HandBrakeEngaged { get; set; }
    }
}
