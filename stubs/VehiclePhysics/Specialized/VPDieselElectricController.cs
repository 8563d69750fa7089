// Stand-in for the vehicle physics package's diesel-electric hauler controller
// (VehiclePhysics.Specialized.VPDieselElectricController): the auto speed (cruise, retarder hold),
// brake and speed-limit fields that the vehicle's code reads and writes.
namespace VehiclePhysics.Specialized
{
    public partial class VPDieselElectricController : VPVehicleController
    {
        public enum AutoSpeedMode { Off, Cruise, Retarder }

        public AutoSpeedMode autoSpeedMode;
        public float cruiseControlSpeedKph;
        public float autoRetarderSpeedKph;

        public float frontServiceBrakeTorque;
        public float rearServiceBrakeTorque;
        public float maxServiceToRetarderInput;
        public bool loadDumpBrakeSwitch;
        public bool parkingBrakeSwitch;

        public bool forwardSpeedLimit;
        public float forwardSpeedLimitKph;
        public float reverseSpeedLimitKph;
    }
}
