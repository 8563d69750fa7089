/*
 * Runs a finite state machine whose states each carry a value and a table from events to successor
 * states. The base constructor has the subclass build the states and transitions and pick the
 * starting state. NextState then moves along the current state's table, and CurrentValue reads the
 * current state's value.
 */
using System.Collections.Generic;

namespace VehicleDynamics
{
    /// <summary>
    /// A state machine whose states wrap a value; events move the current state along the
    /// transitions that the subclass creates.
    /// </summary>
    public abstract class WrapperStateMachine<TValue, TEvent>
    {
        protected List<WrapperState<TValue, TEvent>> states = new List<WrapperState<TValue, TEvent>>();

        private WrapperState<TValue, TEvent> currentState;

        /// <summary>
        /// Both abstract calls run before the subclass constructor body, so they can use the
        /// subclass's field initializers but not values that its constructor sets.
        /// </summary>
        protected WrapperStateMachine()
        {
            CreateStatesAndTransitions();
            SetInitialCurrentState();
        }

        public TValue CurrentValue
        {
            // SetInitialCurrentState must set a state, or this and NextState fail on a null state.
            get { return currentState.Value; }
        }

        /// <summary>
        /// An event without a transition leaves the state unchanged.
        /// </summary>
        public void NextState(TEvent e)
        {
            SetCurrentState(currentState.HandleEvent(e));
        }

        protected abstract void CreateStatesAndTransitions();

        protected abstract void SetInitialCurrentState();

        protected void AddState(WrapperState<TValue, TEvent> state)
        {
            states.Add(state);
        }

        protected void SetCurrentState(WrapperState<TValue, TEvent> state)
        {
            currentState = state;
        }
    }

    public class WrapperState<TValue, TEvent>
    {
        private readonly Dictionary<TEvent, WrapperState<TValue, TEvent>> transitions = new Dictionary<TEvent, WrapperState<TValue, TEvent>>();

        public WrapperState(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; private set; }

        public void AddTransition(TEvent e, WrapperState<TValue, TEvent> state)
        {
            // Adding the same event again replaces the earlier target instead of throwing.
            transitions[e] = state;
        }

        public WrapperState<TValue, TEvent> HandleEvent(TEvent e)
        {
            return transitions.TryGetValue(e, out var next) ? next : this;
        }
    }
}
