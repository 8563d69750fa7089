/*
 * Gearbox kinds and automatic selector positions; _Count is 6, the number of positions declared
 * before it.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public enum GearboxType
    {
        Manual,
        Automatic
    }

    public enum GearboxAutomaticGear
    {
        M,
        P,
        R,
        N,
        D,
        L,
        _Count
    }
}
