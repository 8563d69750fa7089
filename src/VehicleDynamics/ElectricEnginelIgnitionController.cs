/*
 * Turns the ignition key position into an effective ignition status, written to Input channel slot
 * 9 of the vehicle data bus, while any number of blockers can hold the engine back. Blocking cuts
 * fuel through IEngine.BlockFuelFlow and turns a key in Ignite into Drive, so a blocked engine
 * can't be started. SetVehicle must run before the other members, because it fetches the engine
 * and creates the blocker list.
 */
using System.Collections.Generic;

namespace VehicleDynamics {

    public class ElectricEnginelIgnitionController : IIgnitionController, IVehicleReliant {

        private VehiclePhysics.VehicleBase vehicleBase;

        public IgnitionState Status {
            get; private set;
        }

        public IgnitionState KeyStatus {
            get; private set;
        }

        public bool IsBlocked {
            get; private set;
        }

        private float rpmThreshold;

        private List<object> blockersList;

        private IEngine engine;

        public event KeyStatusChange OnKeyStatusChange;

        /// <summary>
        /// Blockers form a set: adding one twice or removing an absent one changes nothing. The new
        /// blocked state is applied at once.
        /// </summary>
        public void SetBlocked(object blocker, bool isBlocked) {
            if (isBlocked) {
                if (!blockersList.Contains(blocker)) {
                    blockersList.Add(blocker);
                }
            } else {
                if (blockersList.Contains(blocker)) {
                    blockersList.Remove(blocker);
                }
            }
            IsBlocked = blockersList.Count > 0;
            OnStatusChange();
        }

        public void SetKeyStatus(IgnitionState newStatus) {
            if (newStatus != KeyStatus) {
                KeyStatus = newStatus;
                engine.BlockFuelFlow(IsBlocked);
                if (!IsBlocked) {
                    Status = KeyStatus;
                } else {
                    // When blocked and the engine is above half its MinRpm, the status is forced
                    // to Off; with a MinRpm of 800 that cut-off is 400 rpm.
                    if (engine.Rpm() > rpmThreshold) {
                        Status = IgnitionState.Off;
                    } else if (KeyStatus == IgnitionState.Ignite) {
                        Status = IgnitionState.Drive;
                    } else {
                        Status = KeyStatus;
                    }
                }
                SetBus(Status);
                OnKeyStatusChange?.Invoke(KeyStatus);
            }
        }

        /// <summary>
        /// Recomputes the status after a blocker change; this path does not look at rpm.
        /// </summary>
        private void OnStatusChange() {
            engine.BlockFuelFlow(IsBlocked);
            if (!IsBlocked) {
                Status = KeyStatus;
            } else {
                if (KeyStatus == IgnitionState.Ignite) {
                    Status = IgnitionState.Drive;
                } else {
                    Status = KeyStatus;
                }
            }
            SetBus(Status);
        }

        private void SetBus(IgnitionState newStatus) {
            // Writes the enum's integer value unchanged.
            vehicleBase.data.Set(Channel.Input, 9, (int) newStatus);
        }

        public void SetVehicle(Vehicle v) {
            vehicleBase = v.VehicleBase;
            engine = v.GetInteriorComponent<IEngine>();
            blockersList = new List<object>();
            IsBlocked = false;
            rpmThreshold = engine.MinRpm * 0.5f;
            KeyStatus = IgnitionState.Off;
            Status = KeyStatus;
            SetBus(KeyStatus);
        }
    }
}
