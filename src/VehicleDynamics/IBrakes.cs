/*
 * Brake contract: normalized torque and effectiveness, plus blocking keyed by an object argument,
 * with ForceUnblock taking no argument.
 */
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IBrakes
    {
        float NormalizedBrakeTorque { get; set; }

        float Effectiveness { get; set; }

        bool IsBlocked { get; }

        void Block(object obj);

        void Unblock(object obj);

        void ForceUnblock();
    }
}
