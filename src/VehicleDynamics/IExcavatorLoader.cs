/*
 * Loader excavator contract repeating the backhoe's swing, boom, arm and bucket members and adding
 * a front bucket with its own input and position. It also exposes open and close bucket pedal
 * readings and a working check for bucket opening, but the front bucket has no working check of
 * its own.
 */
using VehiclePhysics;

namespace VehicleDynamics
{
    public interface IExcavatorLoader : IExcavator
    {
        void SetSwingInput(float input);

        void SetBoomInput(float input);

        void SetArmInput(float input);

        void SetBucketInput(float input);

        void SetFrontBucketInput(float input);

        float GetSwingInput();

        float GetBoomInput();

        float GetArmInput();

        float GetBucketInput();

        float GetFrontBucketInput();

        float SwingPosition { get; }

        float BoomPosition { get; }

        float ArmPosition { get; }

        float BucketPosition { get; }

        float FrontBucketPosition { get; }

        float GetOpenBucketPedal();

        float GetCloseBucketPedal();

        bool IsSwingWorking();

        bool IsBoomWorking();

        bool IsArmWorking();

        bool IsBucketWorking();

        bool IsBucketOpeningWorking();
    }
}
