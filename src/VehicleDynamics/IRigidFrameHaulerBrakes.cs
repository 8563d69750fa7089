/*
 * The brakes of a rigid frame hauler: the load dump and parking brakes are flags, the service
 * brake and retarder pedal are amounts, and there is a read-only blocked flag.
 */
namespace VehicleDynamics
{
    public interface IRigidFrameHaulerBrakes
    {
        bool LoadDumpBrake { get; }

        bool ParkingBrake { get; }

        bool BlockedBrakes { get; }

        float ServiceBrake { get; }

        float RetarderPedal { get; }

        void SetLoadDumpBrake(bool value);

        void SetParkingBrake(bool value);

        void SetRetarderBrake(float value);

        void SetServiceBrake(float value);
    }
}
