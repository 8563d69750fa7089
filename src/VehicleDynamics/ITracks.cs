/*
 * Left and right track inputs on a vehicle component, with blocking and a speed rate, each set
 * along with a caller's object.
 */
namespace VehicleDynamics
{
    public interface ITracks : IComponent
    {
        void SetLeftTrackInput(float input);

        void SetRightTrackInput(float input);

        bool AreTracksMoving();

        void SetBlocked(object blocker, bool isBlocked);

        void SetSpeedRate(object identity, float rate);
    }
}
