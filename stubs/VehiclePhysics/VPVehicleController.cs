// Stand-in for the vehicle physics package's wheeled vehicle controller (VPVehicleController): the
// gearbox settings it owns (also registered as its Gearbox internal object) and its speed control.
namespace VehiclePhysics
{
    public partial class VPVehicleController : VehicleBase
    {
        public Gearbox.Settings gearbox = new Gearbox.Settings();
        public SpeedControl speedControl = new SpeedControl();

        public VPVehicleController()
        {
            AddInternalObject(new Gearbox { settings = gearbox });
        }

        public partial class SpeedControl
        {
            public bool speedLimiter;
            public float speedLimit;
        }
    }
}
