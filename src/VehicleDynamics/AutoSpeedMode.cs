/*
 * Drives the diesel-electric controller's two automatic speed modes, cruise and retarder, by
 * writing km/h targets and the active mode onto the VPDieselElectricController. A caller picks a
 * mode with SetMode, which leaves it disengaged. It then engages the mode with SetCurrentSpeed,
 * which captures the present speed, or SetLastSpeed, which reuses the stored target, and can nudge
 * the target with ModifySpeed. Update is the polling step: it drops the engaged mode on driver
 * input or vehicle state, and resets both stored targets to 10 when Vehicle channel slot 3 reads
 * zero. SetVehiclePhysics has to come first, since every other member dereferences the controller.
 */
using VehiclePhysics.Specialized;
using UnityEngine;

namespace VehicleDynamics {
    public class AutoSpeedMode : IAutoSpeedMode, IVehiclePhysicsReliant {
        private VPDieselElectricController VPvehicle;

        /// <summary>
        /// Mode chosen by the caller; it is only mirrored into the controller's autoSpeedMode when
        /// a speed is engaged, so the two differ while disengaged.
        /// </summary>
        public VPDieselElectricController.AutoSpeedMode AutoSpeedModeSwitch {
            get; private set;
        }

        /// <summary>
        /// True while the selected mode is engaged on the controller; DisableAutoSpeed keys off it,
        /// so it must stay in step with autoSpeedMode.
        /// </summary>
        public bool IsSpeedSetActive {
            get; private set;
        }

        public float TargetSpeed {
            get; private set;
        }

        /// <summary>
        /// Checked on each Update: while true, any engaged mode is dropped every call, but the
        /// stored target speeds are kept.
        /// </summary>
        public bool AutoSpeedDisabled { get; set; }

        public void SetCurrentSpeed() {
            switch (AutoSpeedModeSwitch) {
                case VPDieselElectricController.AutoSpeedMode.Cruise:
                    // Multiplying by 3.6 turns m/s into km/h, so 20 m/s gives a 72 km/h cruise
                    // target.
                    VPvehicle.cruiseControlSpeedKph = VPvehicle.speed * 3.6f;
                    TargetSpeed = VPvehicle.cruiseControlSpeedKph;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Cruise;
                    IsSpeedSetActive = true;
                    break;

                case VPDieselElectricController.AutoSpeedMode.Retarder:
                    VPvehicle.autoRetarderSpeedKph = VPvehicle.speed * 3.6f;
                    TargetSpeed = VPvehicle.autoRetarderSpeedKph;
                    VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Retarder;
                    IsSpeedSetActive = true;
                    break;

                case VPDieselElectricController.AutoSpeedMode.Off:
                    IsSpeedSetActive = false;
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Re-engages with the target already stored on the controller; a stored target of 0 or
        /// less leaves the mode disengaged.
        /// </summary>
        public void SetLastSpeed() {
            switch (AutoSpeedModeSwitch) {
                case VPDieselElectricController.AutoSpeedMode.Cruise:
                    if (VPvehicle.cruiseControlSpeedKph > 0) {
                        TargetSpeed = VPvehicle.cruiseControlSpeedKph;
                        VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Cruise;
                        IsSpeedSetActive = true;
                    }
                    break;

                case VPDieselElectricController.AutoSpeedMode.Retarder:
                    if (VPvehicle.autoRetarderSpeedKph > 0) {
                        TargetSpeed = VPvehicle.autoRetarderSpeedKph;
                        VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Retarder;
                        IsSpeedSetActive = true;
                    }
                    break;

                case VPDieselElectricController.AutoSpeedMode.Off:
                    IsSpeedSetActive = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Switching mode always disengages, so the new mode needs SetCurrentSpeed or SetLastSpeed
        /// before it acts.
        /// </summary>
        public void SetMode(VPDieselElectricController.AutoSpeedMode newMode) {
            AutoSpeedModeSwitch = newMode;
            IsSpeedSetActive = false;
            VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
        }

        /// <summary>
        /// Adds value to the selected mode's stored target, floored at 0 with no upper bound (50
        /// plus -60 gives 0). Engagement is left as it is, and nothing happens in Off.
        /// </summary>
        public void ModifySpeed(float value) {
            switch(AutoSpeedModeSwitch) {
                case VPDieselElectricController.AutoSpeedMode.Cruise:
                    VPvehicle.cruiseControlSpeedKph = Mathf.Clamp(VPvehicle.cruiseControlSpeedKph + value, 0, float.PositiveInfinity);
                    TargetSpeed = VPvehicle.cruiseControlSpeedKph;
                    break;

                case VPDieselElectricController.AutoSpeedMode.Retarder:
                    VPvehicle.autoRetarderSpeedKph = Mathf.Clamp(VPvehicle.autoRetarderSpeedKph + value, 0, float.PositiveInfinity);
                    TargetSpeed = VPvehicle.autoRetarderSpeedKph;
                    break;

                default:
                    break;
            }
        }

        private void CheckAutoSpeedDisabling() {

            // A zero in Vehicle channel slot 3 drops the mode and puts both stored targets back to
            // 10, so a later SetLastSpeed resumes at 10 km/h.
            if (VPvehicle.data.Get(Channel.Vehicle, 3) == 0) {
                DisableAutoSpeed();
                ResetSettledSpeeds();
            } else {
                if (AutoSpeedDisabled) {
                    DisableAutoSpeed();
                }
            }

            switch (AutoSpeedModeSwitch) {
                case VPDieselElectricController.AutoSpeedMode.Retarder:
                    // Inputs are raw values over 10000, so 0.1 means a raw 1000; accelerator at or
                    // past that, or speed at or below 0.1, ends retarding.
                    if (VPvehicle.data.Get(Channel.Input, (int)VP.Accelerator) / 10000.0f >= 0.1f
                        || VPvehicle.speed <= 0.1f) {
                        DisableAutoSpeed();
                    }
                    break;

                case VPDieselElectricController.AutoSpeedMode.Cruise:
                    // Retarder or brake input at 0.1 or more ends cruise.
                    if (VPvehicle.data.Get(Channel.Input, (int)InputData.Retarder) / 10000.0f >= 0.1f
                        || VPvehicle.data.Get(Channel.Input, (int)InputData.Brake) / 10000.0f >= 0.1f) {
                        DisableAutoSpeed();
                        return;
                    }
                    break;

                case VPDieselElectricController.AutoSpeedMode.Off:
                    // With Off selected, the controller's mode is kept off on every Update.
                    DisableAutoSpeed();
                    break;

                default:
                    break;
            }
        }

        private void ResetSettledSpeeds() {
            VPvehicle.autoRetarderSpeedKph = 10f;
            VPvehicle.cruiseControlSpeedKph = 10f;
        }

        /// <summary>
        /// Acts only while engaged, so repeated calls in one Update or across frames change nothing
        /// further.
        /// </summary>
        private void DisableAutoSpeed() {
            if (IsSpeedSetActive) {
                IsSpeedSetActive = false;
                VPvehicle.autoSpeedMode = VPDieselElectricController.AutoSpeedMode.Off;
            }
        }

        public void Update() {
            CheckAutoSpeedDisabling();
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase) {
            // The cast throws InvalidCastException unless the vehicle is a
            // VPDieselElectricController.
            VPvehicle = (VPDieselElectricController) vehiclebase;
        }
    }
}
