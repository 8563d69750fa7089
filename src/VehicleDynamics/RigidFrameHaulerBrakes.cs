/*
 * Drives the parking, load-dump, service and retarder brakes of a diesel-electric hauler, and
 * blocks the gearbox while the parking or load-dump switch is on. A parking or load-dump request
 * made while the vehicle moves leaves its switch off, unless speed is below 0.1 or a switch is
 * already on. Ignition is blocked whenever the parking brake is released. Both SetVehiclePhysics
 * and SetVehicle must run before any setter.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class RigidFrameHaulerBrakes : IRigidFrameHaulerBrakes, IVehiclePhysicsReliant, IVehicleReliant
    {
        public bool LoadDumpBrake { get; private set; }
        public bool ParkingBrake { get; private set; }
        public bool BlockedBrakes
        {
            get
            {
                return AreBrakesBlocked();
            }
        }

        public float ServiceBrake { get; private set; }
        public float RetarderPedal { get; private set; }

        private VehiclePhysics.Specialized.VPDieselElectricController VPvehicle;
        private IGearbox gearbox;
        private IIgnitionController ignitionController;
        private bool isGearboxBlocked = false;

        private float initialFrontBrakesTorque;
        private float initialRearBrakesTorque;
        private float initialMaxServiceToRetarderInput;

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            VPvehicle = (VehiclePhysics.Specialized.VPDieselElectricController)vehiclebase;
            initialFrontBrakesTorque = VPvehicle.frontServiceBrakeTorque;
            initialRearBrakesTorque = VPvehicle.rearServiceBrakeTorque;
            initialMaxServiceToRetarderInput = VPvehicle.maxServiceToRetarderInput;
        }

        public void SetLoadDumpBrake(bool value)
        {
            LoadDumpBrake = value;
            // The load-dump switch also turns on automatically below 0.5 speed when the gearbox is
            // not in neutral.
            VPvehicle.loadDumpBrakeSwitch = (LoadDumpBrake || AutoBrakeEnable()) && !AreBrakesBlocked();

            ResolveParkingAndLoadDumpBrakes();
        }

        public void SetParkingBrake(bool value)
        {
            if (ParkingBrake != value)
            {
                // The ignition blocker changes only on a real toggle, so repeated calls keep a
                // single registration.
                ignitionController.SetBlocked(this, !value);
            }
            ParkingBrake = value;
            VPvehicle.parkingBrakeSwitch = ParkingBrake && !AreBrakesBlocked();

            ResolveParkingAndLoadDumpBrakes();

            // The parking input channel gets 10000 when on and 0 when off.
            VPvehicle.data.Set(Channel.Input, (int)InputData.Parking, ParkingBrake ? 10000 : 0);
        }

        public void SetRetarderBrake(float value)
        {
            RetarderPedal = value;
            VPvehicle.data.Set(Channel.Input, (int)InputData.Retarder, Utils.Float2ODBII(RetarderPedal));
        }

        public void SetServiceBrake(float value)
        {
            ServiceBrake = value;
            VPvehicle.data.Set(Channel.Input, (int)InputData.Brake, Utils.Float2ODBII(ServiceBrake));
        }
        private void ResolveParkingAndLoadDumpBrakes()
        {
            // The gearbox is told only on transitions, tracked by isGearboxBlocked.
            if (VPvehicle.loadDumpBrakeSwitch || VPvehicle.parkingBrakeSwitch)
            {
                if (!isGearboxBlocked)
                {
                    isGearboxBlocked = true;
                    gearbox.SetBlocked(isGearboxBlocked);
                }
            }
            else
            {
                if (!VPvehicle.loadDumpBrakeSwitch && !VPvehicle.parkingBrakeSwitch && isGearboxBlocked)
                {
                    isGearboxBlocked = false;
                    gearbox.SetBlocked(isGearboxBlocked);
                }
            }
        }
        private bool AreBrakesBlocked()
        {
            var brakesSwitch = false;
            var brakesCanEngage = false;
            if (LoadDumpBrake || ParkingBrake)
                brakesSwitch = true;
            // A switch that is already on lets the other brake engage at any speed. For example, a
            // parking request at speed 3 with both switches off is blocked, and its switch stays
            // off until a later call.
            if (VPvehicle.speed < 0.1f || VPvehicle.loadDumpBrakeSwitch || VPvehicle.parkingBrakeSwitch)
                brakesCanEngage = true;
            return brakesSwitch && !brakesCanEngage;
        }
        private bool AutoBrakeEnable()
        {
            return VPvehicle.speed < 0.5f && gearbox.GetAutomaticMode() != GearboxAutomaticGear.N;
        }
        public void SetVehicle(Vehicle vehicle)
        {
            gearbox = vehicle.GetInteriorComponent<IGearbox>();
            ignitionController = vehicle.GetInteriorComponent<IIgnitionController>();
            // ParkingBrake starts false, so the ignition is blocked from the start.
            ignitionController.SetBlocked(this, !ParkingBrake);
        }
    }
}
