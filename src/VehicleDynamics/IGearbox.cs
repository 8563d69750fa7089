/*
 * Controls a manual or automatic gearbox: it sets or steps the manual gear or the automatic mode,
 * blocks the gearbox, and reads the gear counts, current gear, type and shifting state.
 */
namespace VehicleDynamics
{
    public interface IGearbox
    {
        bool IsBlocked { get; }

        int ForwardGearCount { get; }

        int ReverseGearCount { get; }

        void SetBlocked(bool blocked);

        bool SetManualGear(int gear);

        void ShiftManualGear(int shift);

        void SetAutomaticMode(int mode);

        void ShiftAutomaticMode(int shift);

        bool IsManual();

        bool IsAutomatic();

        int Gear();

        bool IsShifting();

        GearboxType Type();

        GearboxAutomaticGear GetAutomaticMode();
    }
}
