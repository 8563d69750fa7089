/*
 * Clutch contract exposing a normalized clutch value that can be read and written.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IClutch
    {
        float NormalizedClutch { get; set; }
    }
}
