/*
 * Adds vibration, engine and refrigerant temperatures, and a powertrain switch to IEngine; listing
 * IComponent again adds nothing.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IEngineExtended : IEngine, IComponent
    {
        float NormalizedEngineVibration { get; }

        float engineTemperature { get; }

        float refrigerantTemperature { get; }

        bool PowerTrainEnabled { get; set; }
    }
}
