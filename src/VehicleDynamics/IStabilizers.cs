/*
 * Left and right stabilizer inputs, their position ratios, and whether they are moving.
 */
namespace VehicleDynamics
{
    public interface IStabilizers
    {
        void SetLeftInput(float input);

        void SetRightInput(float input);

        float LeftPositionRatio { get; }

        float RightPositionRatio { get; }

        bool IsMoving();
    }
}
