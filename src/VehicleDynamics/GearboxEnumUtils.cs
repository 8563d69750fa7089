namespace VehicleDynamics
{
    /// <summary>
    /// Converts the vehicle physics gearbox enums to the project's own; both declare the same names
    /// in the same order.
    /// </summary>
    public static class GearboxEnumUtils
    {
        public static GearboxType ToGearboxType(VehiclePhysics.Gearbox.Type type)
        {
            return (GearboxType)type;
        }

        public static GearboxAutomaticGear ToAutomaticGear(VehiclePhysics.Gearbox.AutomaticGear gear)
        {
            return (GearboxAutomaticGear)gear;
        }
    }
}
