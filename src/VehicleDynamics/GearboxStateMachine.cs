/*
 * Models a five-speed manual shifter with neutral as a small state machine and forwards each
 * resulting gear to an IGearbox. States are indexed by gear number in gears, with neutral at 0.
 * Full events step between neighbouring gears, and Middle events lead from gears 1 and 2 into
 * neutral. The machine starts in neutral, and the gearbox only hears about gears through NextGear.
 */
using System.Collections.Generic;

namespace VehicleDynamics {

    public class GearboxStateMachine : IGearStateMachine {

        public enum Event {
            MiddleDown,
            FullDown,
            MiddleUp,
            FullUp
        }

        private State[] gears;

        private State currentState;

        private IGearbox gearbox;

        public GearboxStateMachine(IGearbox gearbox) {
            this.gearbox = gearbox;
            CreateStateMachine();
        }

        private void CreateStateMachine() {
            State gear1 = new State(1);
            State gearN = new State(0);

            State gear2 = new State(2);
            State gear3 = new State(3);
            State gear4 = new State(4);
            State gear5 = new State(5);

            gears = new State[6];

            gears[0] = gearN;
            gears[1] = gear1;

            gears[2] = gear2;
            gears[3] = gear3;
            gears[4] = gear4;
            gears[5] = gear5;

            // FullDown in gear 1 and FullUp in gear 5 have no entry, so those states stay where
            // they are.
            gear1.AddTransition(Event.FullUp, gear2);
            gear2.AddTransition(Event.FullUp, gear3);
            gear3.AddTransition(Event.FullUp, gear4);
            gear4.AddTransition(Event.FullUp, gear5);

            gear5.AddTransition(Event.FullDown, gear4);
            gear4.AddTransition(Event.FullDown, gear3);
            gear3.AddTransition(Event.FullDown, gear2);
            gear2.AddTransition(Event.FullDown, gear1);

            gear1.AddTransition(Event.MiddleUp, gearN);
            gear2.AddTransition(Event.MiddleDown, gearN);

            // From neutral, a full step down lands in 1 and a full step up lands in 2.
            gearN.AddTransition(Event.FullDown, gear1);
            gearN.AddTransition(Event.FullUp, gear2);

            currentState = gearN;
        }

        public int GetCurrentGear() {
            return currentState.gear;
        }

        /// <summary>
        /// The gear is sent even when the event had no transition and the state did not change.
        /// </summary>
        public void NextGear(Event e) {
            currentState = currentState.HandleEvent(e);
            gearbox.SetManualGear(currentState.gear);
        }

        /// <summary>
        /// States drop their transition tables, so HandleEvent and NextGear must not be used after
        /// Dispose.
        /// </summary>
        public void Dispose() {
            int count = gears.Length;
            for (int i = 0; i < count; ++i) {
                gears[i].Dispose();
            }
            gears = null;
        }

        private class State {
            public int gear;

            private Dictionary<Event, State> transitions;

            public State(int gear) {
                this.gear = gear;
                transitions = new Dictionary<Event, State>();
            }

            public void AddTransition(Event e, State s) {
                transitions[e] = s;
            }

            /// <summary>
            /// An unknown event returns the same state rather than failing.
            /// </summary>
            public State HandleEvent(Event e) {
                if (transitions.TryGetValue(e, out var next)) {
                    return next;
                }
                return this;
            }

            public void Dispose() {
                transitions.Clear();
                transitions = null;
            }
        }
    }
}
