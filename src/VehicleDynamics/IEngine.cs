/*
 * Engine contract: fuel rate, blocking and ratio, rpm with idle, minimum and maximum bounds,
 * torque, power, and stall and running checks; CanStall can be changed at runtime.
 */
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IEngine : IComponent
    {
        float GetEngineFuelRate();

        void BlockFuelFlow(bool isBlocked);

        void SetFuelRatio(float ratio);

        float Rpm();

        float IdleRpm { get; }

        float MinRpm { get; }

        float MaxRpm { get; }

        float Torque();

        float Power();

        bool IsStalled();

        bool IsWorking();

        bool CanStall { get; set; }
    }
}
