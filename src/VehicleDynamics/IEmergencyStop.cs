/*
 * Emergency stop contract holding one readable and writable Stopped flag.
 */
namespace VehicleDynamics
{
    public interface IEmergencyStop
    {
        bool Stopped { get; set; }
    }
}
