/*
 * Tracks the current gear, stepping it on gearbox state machine events.
 */
namespace VehicleDynamics
{
    public interface IGearStateMachine
    {
        int GetCurrentGear();

        void NextGear(GearboxStateMachine.Event e);

        void Dispose();
    }
}
