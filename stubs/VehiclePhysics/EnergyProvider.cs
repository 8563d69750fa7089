// Stand-in for the vehicle physics package's energy provider internal object
// (VehiclePhysics.EnergyProvider): the energy it delivers to the hydraulics (set by the scene or the
// test) and its maximum.
namespace VehiclePhysics
{
    public partial class EnergyProvider
    {
        public float sensorDeliveredEnergy;
        public float maxEnergy = 400f;
    }
}
