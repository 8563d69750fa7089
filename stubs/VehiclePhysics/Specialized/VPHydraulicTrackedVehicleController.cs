// Stand-in for the vehicle physics package's hydraulic tracked vehicle controller
// (VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController): the track inputs, the fast idle
// rpm and the maximum track rpm that the vehicle's code writes.
namespace VehiclePhysics.Specialized
{
    public partial class VPHydraulicTrackedVehicleController : VehicleBase
    {
        public float leftTrackInput;
        public float rightTrackInput;
        public float fastIdleRpm = 1800f;
        public float maxTrackRpm = 10f;
    }
}
