// Stand-in for the vehicle physics package's tracked vehicle controller
// (VehiclePhysics.Specialized.VPTrackedVehicleController): the track inputs that the vehicle's code
// writes.
namespace VehiclePhysics.Specialized
{
    public partial class VPTrackedVehicleController : VehicleBase
    {
        public float leftTrackInput;
        public float rightTrackInput;
    }
}
