/*
 * Maps the ignition key position to an effective status on Input channel slot 9 and supports any
 * number of blockers that cut fuel through the engine. Block changes wait until the engine is not
 * working, as applied in SetBlocked and at the next key change. While blocked, a key in Ignite is
 * reported as Drive, and any other key position passes through unchanged. SetVehicle has to run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VehicleDynamics {

    public class MultiBlockableIgnitionController : IIgnitionController, IVehicleReliant {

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
        /// Each blocker is stored once; removing one that is not present is ignored.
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
            bool hasBlockers = blockersList.Count > 0;
            // A change in blocked state is deferred while the engine is working; the next key
            // change with the engine stopped applies it.
            if (IsBlocked != hasBlockers && !engine.IsWorking()) {
                IsBlocked = hasBlockers;
                OnStatusChange();
            }
        }

        public void SetKeyStatus(IgnitionState newStatus) {
            if (newStatus != KeyStatus) {
                KeyStatus = newStatus;
                // Applies any block change that was deferred while the engine was working.
                if (!engine.IsWorking()) {
                    IsBlocked = blockersList.Count > 0;
                }
                OnStatusChange();
                OnKeyStatusChange?.Invoke(KeyStatus);
            }
        }

        private void OnStatusChange() {
            // Fuel flow follows the blocked flag on every status update.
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
            // Writes the enum's integer value as is.
            vehicleBase.data.Set(Channel.Input, 9, (int) newStatus);
        }

        public void SetVehicle(Vehicle v) {
            vehicleBase = v.VehicleBase;
            engine = v.GetInteriorComponent<IEngine>();
            IsBlocked = false;
            blockersList = new List<object>();
            rpmThreshold = engine.MinRpm * 0.5f;
            KeyStatus = IgnitionState.Off;
            Status = KeyStatus;
            SetBus(KeyStatus);
        }
    }
}
