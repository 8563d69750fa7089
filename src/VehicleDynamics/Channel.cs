namespace VehicleDynamics
{
    /// <summary>
    /// Channels of the vehicle data bus: the inputs written to the vehicle (0) and the vehicle's
    /// own state read back from it (1).
    /// </summary>
    public static class Channel
    {
        public const int Input = 0;
        public const int Vehicle = 1;
    }

    /// <summary>
    /// Input ids on Channel.Input. The hauler has no clutch, so its retarder pedal takes the clutch
    /// slot (4), the one that ends a cruise hold with the brake.
    /// </summary>
    public enum InputData
    {
        Brake = 2,
        Parking = 3,
        Retarder = 4
    }

    /// <summary>
    /// Input ids on Channel.Input for the vehicle physics' own controls.
    /// </summary>
    public enum VP
    {
        Accelerator = 1
    }
}
