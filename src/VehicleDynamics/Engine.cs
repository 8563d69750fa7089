/*
 * Exposes one vehicle's physics engine through IEngine: each member reads or writes fields of the
 * engine object fetched from the physics. CreateIfEngine only checks that such an object exists
 * and returns an unbound wrapper. SetVehiclePhysics must be called before any other member,
 * because until then the engine field is null.
 */
namespace VehicleDynamics
{
    /// <summary>
    /// Wrapper for the vehicle physics engine.
    /// </summary>
    public class Engine : IEngine, IVehiclePhysicsReliant, IInternalObjectReliant
    {
        /// <summary>
        /// Kept so that GetInternalObject can fetch the engine again later.
        /// </summary>
        private VehiclePhysics.VehicleBase vehicle;
        private VehiclePhysics.Engine engine;

        /// <summary>
        /// Created only for vehicles whose physics has an engine; otherwise returns null.
        /// </summary>
        public static Engine CreateIfEngine(Vehicle vehicle)
        {
            // The vehicle passed here is not stored; the returned wrapper is bound later, through
            // SetVehiclePhysics.
            if (vehicle.VehicleBase.GetInternalObject(typeof(VehiclePhysics.Engine)) != null)
            {
                return new Engine();
            }
            return null;
        }

        public float GetEngineFuelRate()
        {
            return engine.fuelRate;
        }

        public void BlockFuelFlow(bool isBlocked)
        {
            engine.fuelBlocked = isBlocked;
        }

        public void SetFuelRatio(float ratio)
        {
            engine.fuelRatio = ratio;
        }

        public float Rpm()
        {
            return engine.rpm;
        }

        public float IdleRpm { get { return engine.settings.idleRpm; } }

        public float MinRpm { get { return engine.settings.minRpm; } }

        public float MaxRpm { get { return engine.settings.maxRpm; } }

        public float Torque()
        {
            return engine.torque;
        }

        public float Power()
        {
            return engine.power;
        }

        public bool IsStalled()
        {
            return engine.stalled;
        }

        public bool IsWorking()
        {
            return engine.working;
        }

        public bool CanStall
        {
            get { return engine.settings.canStall; }
            // Writes go straight into the physics engine's settings.
            set { engine.settings.canStall = value; }
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            vehicle = vehiclebase;
            GetInternalObject();
        }

        public void GetInternalObject()
        {
            // The cast expects the looked-up object to be a VehiclePhysics.Engine.
            engine = (VehiclePhysics.Engine)vehicle.GetInternalObject(typeof(VehiclePhysics.Engine));
        }
    }
}
