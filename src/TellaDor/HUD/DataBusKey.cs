namespace TellaDor.HUD
{
    /// <summary>
    /// The values the truck panel reads from the HUD data bus.
    /// </summary>
    public enum DataBusKey
    {
        IgnitionKey,
        EngineRunning,
        AutoSpeedMode,
        IsSpeedSetActive,
        TargetSpeedInKmH,
        FloatingMode,
        AutomaticGear,
        GrillsDrying,
        Breakdown,
        MotorOilPressure,
        DumpPosition
    }
}
