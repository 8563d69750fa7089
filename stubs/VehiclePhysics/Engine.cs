// Stand-in for the vehicle physics package's engine internal object (VehiclePhysics.Engine): its rpm
// limits and the values it would compute (rpm, torque, power, fuel rate, stalled, working), set by the
// scene or the test, and the fuel controls that the vehicle's code writes.
namespace VehiclePhysics
{
    public partial class Engine
    {
        public Settings settings = new Settings();

        public float rpm;
        public float torque;
        public float power;
        public float fuelRate;
        public bool stalled;
        public bool working;

        /// <summary>Fuel flow cut (the engine would stop on it).</summary>
        public bool fuelBlocked;
        public float fuelRatio = 1f;

        public partial class Settings
        {
            public float idleRpm = 700f;
            public float minRpm = 500f;
            public float maxRpm = 2000f;
            public bool canStall = true;
        }
    }
}
