/*
 * Ignition control: the key position and the ignition state are read separately, with a key change
 * event and blocking set through a blocker object.
 */
namespace VehicleDynamics
{
    public interface IIgnitionController
    {
        IgnitionState Status { get; }

        IgnitionState KeyStatus { get; }

        bool IsBlocked { get; }

        event KeyStatusChange OnKeyStatusChange;

        void SetBlocked(object blocker, bool isBlocked);

        void SetKeyStatus(IgnitionState newStatus);
    }
}
