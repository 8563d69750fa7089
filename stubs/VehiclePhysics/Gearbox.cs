// Stand-in for the vehicle physics package's gearbox internal object (VehiclePhysics.Gearbox): its
// settings (type, forward and reverse ratios) and the automatic modes that the data bus carries.
namespace VehiclePhysics
{
    public partial class Gearbox
    {
        public enum Type { Manual, Automatic }

        /// <summary>Same order as VehicleDynamics.GearboxAutomaticGear; the bus (channel 1, id 13) holds the int value.</summary>
        public enum AutomaticGear { M, P, R, N, D, L }

        public Settings settings = new Settings();

        public partial class Settings
        {
            public Type type = Type.Automatic;
            public float[] forwardGearRatios = { 4f, 2.5f, 1.6f, 1.2f, 1f };
            public float[] reverseGearRatios = { 4f };
        }
    }
}
