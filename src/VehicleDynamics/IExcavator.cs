namespace VehicleDynamics
{
    /// <summary>
    /// The arm of an excavator as the speed rate sources, the ignition failure and the backhoe
    /// loader's seat see it.
    /// </summary>
    public interface IExcavator : IComponent
    {
        bool Enabled { get; set; }

        void SetSwingSpeedRate(float value);

        void SetBlocked(object blocker, bool blocked);

        void SetOverallSpeedRate(object identity, float rate);
    }
}
