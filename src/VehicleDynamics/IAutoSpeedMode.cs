/*
 * Automatic speed contract built on VPDieselElectricController.AutoSpeedMode: a mode switch, a
 * target speed changed by ModifySpeed or taken from the current or last speed, and a disable flag.
 */
using VehiclePhysics.Specialized;
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IAutoSpeedMode : IVehiclePhysicsReliant
    {
        VPDieselElectricController.AutoSpeedMode AutoSpeedModeSwitch { get; }

        void SetMode(VPDieselElectricController.AutoSpeedMode newMode);

        bool IsSpeedSetActive { get; }

        float TargetSpeed { get; }

        void ModifySpeed(float value);

        void SetCurrentSpeed();

        void SetLastSpeed();

        bool AutoSpeedDisabled { get; set; }
    }
}
