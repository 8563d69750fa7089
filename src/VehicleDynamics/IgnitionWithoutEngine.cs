/*
 * Tracks the ignition key for a vehicle without an IEngine. Status comes from a three-state
 * machine (Off, Drive, Ignite) that follows the key, and each accepted change is written to Input
 * channel slot 9 shifted down by one. While any blocker is registered, key changes are recorded
 * but do not advance the machine, reach the bus or raise OnKeyStatusChange. SetVehicle has to run
 * before SetKeyStatus or SetBlocked, since it sets the vehicle base and creates the blocker list.
 */
namespace VehicleDynamics {

    public class IgnitionWithoutEngine : IIgnitionController, IVehicleReliant {
        private IgnitionStateMachine ignitionStateMachine;

        private IgnitionState keyStatus;

        private VehiclePhysics.VehicleBase vehicleBase;

        private float rpmThreshold;

        private System.Collections.Generic.List<object> blockersList;

        private IEngine engine;

        private bool isBlocked;

        public event KeyStatusChange OnKeyStatusChange;

        public IgnitionWithoutEngine() {
            ignitionStateMachine = new IgnitionStateMachine();
        }

        public IgnitionState Status {
            get {
                return ignitionStateMachine.CurrentValue;
            }
        }

        public IgnitionState KeyStatus {
            get {
                return keyStatus;
            }
        }

        /// <summary>
        /// Blocked changes are not replayed on unblock. After a blocked change from Off to Drive, a
        /// later Drive request equals keyStatus and is ignored, so the machine stays Off until the
        /// key moves again.
        /// </summary>
        public void SetKeyStatus(IgnitionState newStatus) {
            if (newStatus != keyStatus) {
                keyStatus = newStatus;
                if (IsBlocked) {
                    return;
                }
                ignitionStateMachine.NextState(keyStatus);
                SetBus(keyStatus);
                OnKeyStatusChange?.Invoke(keyStatus);
            }
        }

        private void SetBus(IgnitionState newStatus) {
            vehicleBase.data.Set(Channel.Input, 9, Status2DataBus(newStatus));
        }

        /// <summary>
        /// The bus value is the enum's integer minus one, unlike the raw values written by the
        /// other ignition controllers.
        /// </summary>
        public int Status2DataBus(IgnitionState state) {
            return (int) state - 1;
        }

        public void SetVehicle(Vehicle vehicle) {
            vehicleBase = vehicle.VehicleBase;
            blockersList = new System.Collections.Generic.List<object>();
            isBlocked = false;
            keyStatus = IgnitionState.Off;
            // Publishes Off without touching the state machine, which starts from its own initial
            // state.
            SetBus(KeyStatus);
        }

        public bool IsBlocked {
            get; private set;
        }

        /// <summary>
        /// Only the flag changes; nothing is sent to the bus when blocking starts or ends.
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
        }

        public class IgnitionStateMachine : WrapperStateMachine<IgnitionState, IgnitionState> {
            protected override void CreateStatesAndTransitions() {
                WrapperState<IgnitionState, IgnitionState> off = new WrapperState<IgnitionState, IgnitionState>(IgnitionState.Off);
                WrapperState<IgnitionState, IgnitionState> drive = new WrapperState<IgnitionState, IgnitionState>(IgnitionState.Drive);
                WrapperState<IgnitionState, IgnitionState> ignite = new WrapperState<IgnitionState, IgnitionState>(IgnitionState.Ignite);

                // Every state has a transition to each of the other two, so any key change can be
                // followed directly.
                off.AddTransition(IgnitionState.Drive, drive);
                off.AddTransition(IgnitionState.Ignite, ignite);

                drive.AddTransition(IgnitionState.Ignite, ignite);
                drive.AddTransition(IgnitionState.Off, off);

                ignite.AddTransition(IgnitionState.Off, off);
                ignite.AddTransition(IgnitionState.Drive, drive);

                AddState(off);
                AddState(drive);
                AddState(ignite);
            }

            protected override void SetInitialCurrentState() {
                // Starts from states[0]; off is the first state added above.
                SetCurrentState(states[0]);
            }
        }
    }
}
