using System.Collections.Generic;

namespace VehicleDynamics {

    public class IgnitionController : IIgnitionController, IVehicleReliant {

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

        private bool blockStateChange;

        private IEngine engine;

        public event KeyStatusChange OnKeyStatusChange;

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
            bool b = blockersList.Count > 0;
            // A change in blocked state is ignored while the engine is working, and it is not
            // applied later when the engine stops; it waits for the next SetBlocked call.
            if (IsBlocked != b && !engine.IsWorking()) {
                // IsBlocked is updated only here, so a blocker added while the engine runs is not
                // reflected until another SetBlocked call.
                IsBlocked = blockersList.Count > 0;
                OnStatusChange();
            }
        }

        public void SetKeyStatus(IgnitionState newStatus) {
            if (newStatus != KeyStatus) {
                KeyStatus = newStatus;
                OnStatusChange();
            }
        }

        private void OnStatusChange() {
            engine.BlockFuelFlow(IsBlocked);
            if (!IsBlocked) {
                Status = KeyStatus;
            } else {
                // Above half of MinRpm a blocked ignition reports Off, which stalls an engine that
                // is still turning.
                if (engine.Rpm() > rpmThreshold) {
                    Status = IgnitionState.Off;
                } else if (KeyStatus == IgnitionState.Ignite) {
                    Status = IgnitionState.Drive;
                } else {
                    Status = KeyStatus;
                }
            }
            SetBus(Status);
        }

        private void SetBus(IgnitionState newStatus) {
            vehicleBase.data.Set(0, 9, (int) newStatus);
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
