/*
 * Lets a driver queue a gear change that is applied only once the clutch is pressed far enough.
 * PreselectGear and PreselectNeutral store a target gear. Update, polled each frame, writes that
 * target to Input channel slot 5 when the clutch reaches clucthAcceptInput and the preselector
 * isn't blocked; otherwise it counts time and discards the target after timeOut seconds. Gear,
 * shift state, clutch, brakes and stop state are all read from the vehicle data bus. Update does
 * nothing until SetVehiclePhysics has set the vehicle.
 */
using UnityEngine;

namespace VehicleDynamics {
    [System.Serializable]
    public class GearPreselector : IGearPreselector, IVehiclePhysicsReliant {

        /// <summary>
        /// Clutch fraction from 0 to 1 that must be reached before the gear is accepted; with 0.9,
        /// a raw clutch of 9000 out of 10000 is enough.
        /// </summary>
        [Range(0.5f, 0.95f)]
        public float clucthAcceptInput = 0.9f;

        [Range(0f, 120f)]
        public float timeOut = 10f;

        /// <summary>
        /// Largest distance from the current gear that a preselection may reach.
        /// </summary>
        [Range(1, 6)]
        public int maximumDifference = 4;

        /// <summary>
        /// Step sizes that count as a move into or out of reverse; see CanPreselectReverseGear and
        /// CanPreselectFirstGearFromReverse.
        /// </summary>
        private readonly int midGearDelta = 1;

        private readonly int fullGearDelta = 2;

        private int preselectedGear;

        private bool hasPreselectedGear;

        public bool isBlocked;

        private VehiclePhysics.VPVehicleController vehicle;

        private int forwardGearCount;

        private float elapsedTime;

        private int currentGear;

        private int deltaGear;

        public int PreselectedGear {
            get {
                return preselectedGear;
            }
        }

        public bool HasPreselectedGear {
            get {
                return hasPreselectedGear;
            }
        }

        public void SetBlocked(bool blocked) {
            isBlocked = blocked;
        }

        public void Update() {
            if (!IsReady()) {
                return;
            }

            if (hasPreselectedGear) {
                // While blocked, the target is kept and the timeout keeps running.
                if (HasAcceptedPreselectedGear() && !isBlocked) {
                    SetGear();
                } else {
                    UpdateTime();
                }
            }
        }

        private bool HasAcceptedPreselectedGear() {
            return GetClutch() >= clucthAcceptInput;
        }

        private void SetGear() {
            vehicle.data.bus[Channel.Input][5] = preselectedGear;
            ResetPreseletedGear();
        }

        private void UpdateTime() {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= timeOut) {
                ResetPreseletedGear();
            }
        }

        public void ResetPreseletedGear() {
            preselectedGear = 0;
            hasPreselectedGear = false;
            elapsedTime = 0f;
        }

        public void PreselectNeutral() {
            if (CanPreselectNeutral()) {
                currentGear = GetGear();
                deltaGear = 0;
                preselectedGear = 0;
                elapsedTime = 0;
                hasPreselectedGear = true;
            }
        }

        public void PreselectGear(int delta) {
            if (IsGearboxShifting()) {
                return;
            }
            currentGear = GetGear();
            // The sign is flipped, so a delta of -1 asks for the next higher gear.
            deltaGear = delta * -1;

            CalculateNewPreselectedGear();
            elapsedTime = 0;
        }

        private void CalculateNewPreselectedGear() {
            if (CanPreselectReverseGear()) {
                preselectedGear = -1;
                hasPreselectedGear = true;
                return;
            }

            if (CanPreselectFirstGearFromReverse()) {
                preselectedGear = 1;
                hasPreselectedGear = true;
                return;
            }

            // Repeated requests build on an existing target: in gear 3 with 4 queued, a further
            // delta of -1 gives 3 + 1 + 1 = 5. That result is then clamped to [max(1, 3 -
            // maximumDifference), min(forwardGearCount, 3 + maximumDifference)].
            int preselectedGearDelta = hasPreselectedGear ? preselectedGear - currentGear : 0;
            int calculatedGear = currentGear + deltaGear + preselectedGearDelta;

            // Results at or below 0 leave any earlier preselection untouched; neutral and reverse
            // are reached only through PreselectNeutral and the reverse rules.
            if (calculatedGear <= 0) {
                return;
            }

            int min = Mathf.Max(1, currentGear - maximumDifference);
            int max = Mathf.Min(forwardGearCount, currentGear + maximumDifference);

            preselectedGear = Mathf.Clamp(calculatedGear, min, max);
            // A target equal to the current gear is cleared rather than kept.
            if (preselectedGear != currentGear) {
                hasPreselectedGear = true;
                return;
            }

            ResetPreseletedGear();
        }

        private bool CanPreselectReverseGear() {
            // Reverse is chosen from first gear on a downward step of 1 or 2, or from neutral when
            // the vehicle is stopped with a brake applied.
            bool isMoreOrLessFullGearDelta = deltaGear == -fullGearDelta || deltaGear == -midGearDelta;
            bool isNeutralWithBrakesSet = currentGear == 0 && isMoreOrLessFullGearDelta && IsAnyBrake() && IsStopped();

            return currentGear == 1 && isMoreOrLessFullGearDelta || isNeutralWithBrakesSet;
        }

        private bool CanPreselectFirstGearFromReverse() {
            bool isMoreOrLessFullGearDelta = deltaGear == fullGearDelta || deltaGear == midGearDelta;
            return currentGear < 0 && isMoreOrLessFullGearDelta;
        }

        private bool CanPreselectNeutral() {
            return IsStopped() && IsAnyBrake();
        }

        public int GetGear() {
            return vehicle.data.bus[Channel.Vehicle][12];
        }

        public bool IsGearboxShifting() {
            return vehicle.data.bus[Channel.Vehicle][14] == 1;
        }

        private float GetClutch() {
            return vehicle.data.bus[Channel.Input][4] / 10000f;
        }

        private bool IsAnyBrake() {
            // A brake counts once its raw input exceeds 1000, a tenth of the 10000 scale.
            bool isFootBrakeSet = vehicle.data.bus[Channel.Input][(int)InputData.Brake] > 1000;
            bool isHandBrakeSet = vehicle.data.bus[Channel.Input][(int)InputData.Parking] > 1000;
            return isFootBrakeSet || isHandBrakeSet;
        }

        private bool IsStopped() {
            return vehicle.data.bus[Channel.Vehicle][0] < 1;
        }

        private bool IsReady() {
            return vehicle != null;
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase) {
            vehicle = (VehiclePhysics.VPVehicleController) vehiclebase;
            // Throws InvalidCastException for vehicles that are not a VPVehicleController.
            forwardGearCount = vehicle.gearbox.forwardGearRatios.Length;
        }
    }

}
