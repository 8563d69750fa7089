/*
 * Backhoe excavator contract with four functions, swing, boom, arm and bucket. Each has an input
 * setter and getter, a position property and a working check.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IExcavatorBackhoe : IExcavator
    {
        void SetSwingInput(float input);

        void SetBoomInput(float input);

        void SetArmInput(float input);

        void SetBucketInput(float input);

        float GetSwingInput();

        float GetBoomInput();

        float GetArmInput();

        float GetBucketInput();

        float SwingPosition { get; }

        float BoomPosition { get; }

        float ArmPosition { get; }

        float BucketPosition { get; }

        bool IsSwingWorking();

        bool IsBoomWorking();

        bool IsArmWorking();

        bool IsBucketWorking();
    }
}
