namespace VehicleDynamics
{
    public interface IWheelLoader
    {
        void SetBoomInput(float input);

        void SetBucketInput(float input);

        float BoomPosition { get; }

        float BucketPosition { get; }

        bool ArmEnabled { get; set; }

        bool BucketEnabled { get; set; }
    }
}
