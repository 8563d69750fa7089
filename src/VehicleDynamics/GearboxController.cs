/*
 * Wraps a Vehicle Physics gearbox behind IGearbox. Requests are written to Input channel slots 5
 * (manual gear), 6 (automatic mode) and 7 (manual shift), and state is read back from Vehicle
 * channel slots 12 (gear), 13 (automatic mode) and 14 (shifting flag). The block flag stops every
 * write path. SetVehiclePhysics must run first: it stores the vehicle, fetches the internal
 * Gearbox and counts the forward and reverse ratios.
 */
namespace VehicleDynamics {

    [System.Serializable]
    public class GearboxController : IGearbox, IVehiclePhysicsReliant, IInternalObjectReliant {

        /// <summary>
        /// The order of this list is the stepping order used by ShiftAutomaticMode.
        /// </summary>
        [UnityEngine.SerializeField]
        private VehiclePhysics.Gearbox.AutomaticGear[] automaticModes = {
            VehiclePhysics.Gearbox.AutomaticGear.P,
            VehiclePhysics.Gearbox.AutomaticGear.R,
            VehiclePhysics.Gearbox.AutomaticGear.N,
            VehiclePhysics.Gearbox.AutomaticGear.D
        };

        private VehiclePhysics.VehicleBase vehicle;

        public bool isBlocked;

        private VehiclePhysics.Gearbox gearbox;

        public bool IsBlocked {
            get {
                return isBlocked;
            }
        }

        public int ForwardGearCount {
            get; private set;
        }

        public int ReverseGearCount {
            get; private set;
        }

        public void SetBlocked(bool blocked) {
            isBlocked = blocked;
        }

        public bool SetManualGear(int gear) {
            // Returns false when blocked, or when already in that gear and not mid-shift; a repeat
            // request during a shift is still written.
            bool set = !isBlocked;
            if (set) {
                int currentGear = GetData(Channel.Vehicle, 12);
                bool isShifting = GetData(Channel.Vehicle, 14) == 1;
                set = currentGear != gear || isShifting;
                if (set) {
                    SetData(Channel.Input, 5, gear);
                }
            }
            return set;
        }

        public void ShiftManualGear(int shift) {
            if (isBlocked) {
                return;
            }
            // Only the direction is kept, so a shift of 3 becomes 1.
            shift = UnityEngine.Mathf.Clamp(shift, -1, 1);
            SetData(Channel.Input, 7, shift);
        }

        public void SetAutomaticMode(int mode) {
            if (!isBlocked) {
                SetData(Channel.Input, 6, mode);
            }
        }

        public void ShiftAutomaticMode(int shift) {
            // Finds the current mode's index and moves by shift, clamped to the list ends: from R
            // (index 1), a shift of 1 gives N and a shift of 5 gives D. If the current mode is not
            // in the list, nothing happens. Blocking is checked inside SetAutomaticMode.
            int count = automaticModes.Length;
            VehiclePhysics.Gearbox.AutomaticGear currentMode = (VehiclePhysics.Gearbox.AutomaticGear) GetData(Channel.Vehicle, 13);

            for (int i = 0; i < count; ++i) {
                if (automaticModes[i] == currentMode) {
                    int newModeIndex = i + shift;
                    newModeIndex = UnityEngine.Mathf.Clamp(newModeIndex, 0, count - 1);
                    SetAutomaticMode((int) automaticModes[newModeIndex]);
                    return;
                }
            }
        }

        public bool IsManual() {
            return Type() == GearboxType.Manual;
        }

        /// <summary>
        /// Any gearbox type other than Manual counts as automatic.
        /// </summary>
        public bool IsAutomatic() {
            return !IsManual();
        }

        public int Gear() {
            return GetData(Channel.Vehicle, 12);
        }

        public bool IsShifting() {
            return Utils.IsGearboxShifting(vehicle);
        }

        public GearboxType Type() {
            return GearboxEnumUtils.ToGearboxType(gearbox.settings.type);
        }

        public GearboxAutomaticGear GetAutomaticMode() {
            return GearboxEnumUtils.ToAutomaticGear((VehiclePhysics.Gearbox.AutomaticGear) GetData(Channel.Vehicle, 13));
        }

        private int GetData(int channel, int id) {
            return vehicle.data.Get(channel, id);
        }

        private void SetData(int channel, int id, int value) {
            vehicle.data.Set(channel, id, value);
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase) {
            vehicle = vehiclebase;
            GetInternalObject();
            ForwardGearCount = gearbox.settings.forwardGearRatios.Length;
            ReverseGearCount = gearbox.settings.reverseGearRatios.Length;
        }

        public void GetInternalObject() {
            gearbox = (VehiclePhysics.Gearbox) vehicle.GetInternalObject(typeof(VehiclePhysics.Gearbox));
        }
    }
}
