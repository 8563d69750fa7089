/*
 * Sets a diesel-electric controller's forward and reverse speed limits from a speed-control flag
 * and the dumper's floating-dump state. Update is a plain method here, so the owner must call it
 * to apply changes.
 */
namespace VehicleDynamics
{
    public class SafetySpeedLimiter : ISafetySpeedLimiter, IVehiclePhysicsReliant
    {
        private float maxSpeedWhenSpeedControlEnabled = 5f;
        private float maxSpeedWhenSpeedControlDisabled = 10f;
        private float reverseSpeed;

        private bool isSpeedControlEnabled = false;

        private VehiclePhysics.Specialized.VPDieselElectricController VPvehicle;
        private IDumper dumper;

        public SafetySpeedLimiter(IDumper _dumper)
        {
            this.dumper = _dumper;
        }

        public void Update()
        {
            if (isSpeedControlEnabled)
            {
                VPvehicle.forwardSpeedLimitKph = maxSpeedWhenSpeedControlEnabled;
            }
            else
            {
                VPvehicle.forwardSpeedLimitKph = maxSpeedWhenSpeedControlDisabled;
            }
            // Without floating dump, forward limiting is on and reverse is capped at 0. With
            // floating dump, forward limiting is off and reverse returns to the value captured at
            // setup.
            if (!dumper.FloatingDump)
            {
                VPvehicle.forwardSpeedLimit = true;
                VPvehicle.reverseSpeedLimitKph = 0;
            }
            else
            {
                VPvehicle.forwardSpeedLimit = false;
                VPvehicle.reverseSpeedLimitKph = reverseSpeed;
            }
        }
        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            VPvehicle = (VehiclePhysics.Specialized.VPDieselElectricController)vehiclebase;
            VPvehicle.forwardSpeedLimitKph = maxSpeedWhenSpeedControlEnabled;
            // The reverse limit is captured once, before any Update can overwrite it with 0.
            reverseSpeed = VPvehicle.reverseSpeedLimitKph;
        }

        public float GetSpeedLimitWhenSpeedControlEnabled
        {
            get { return maxSpeedWhenSpeedControlEnabled; }
        }

        public float GetSpeedLimitWhenSpeedControlDisabled
        {
            get { return maxSpeedWhenSpeedControlDisabled; }
        }

        public bool IsSpeedControlEnabled
        {
            get { return isSpeedControlEnabled; }
            set { isSpeedControlEnabled = value; }
        }
    }
}
