/*
 * A lean input, set and read, with bank angle and SpeedNorm readings.
 */
namespace VehicleDynamics
{
    public interface IMotorcycleLean
    {
        float LeanInput { get; set; }

        float BankAngle { get; }

        float SpeedNorm { get; }
    }
}
