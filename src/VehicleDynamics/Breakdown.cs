namespace VehicleDynamics.Breakdown
{
    /// <summary>
    /// The failures a vehicle can have.
    /// </summary>
    public enum Id
    {
        HighCoolingLiquidTemperature,
        MissingCoolingLiquidTemperatureFeedback,
        LowMotorOilPreassure,
        HighMotorOilTemperature,
        NoFuel,
        LowTransmissionOilTemperature,
        HighHydraulicOilTemperature
    }

    /// <summary>
    /// One failure and whether it holds, as written on the HUD data bus.
    /// </summary>
    public class Breakdown
    {
        public Id Id { get; set; }

        public bool IsBrokenDown { get; set; }
    }
}
