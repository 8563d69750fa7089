// Stand-in for the vehicle physics package's retarder internal object (VehiclePhysics.Retarder):
// its torque settings.
namespace VehiclePhysics
{
    public partial class Retarder
    {
        public Settings settings = new Settings();

        public partial class Settings
        {
            public float maxTorque;
            public float peakTorque;
        }
    }
}
