/*
 * Backhoe loader contract to read and set the operator seat position.
 */
namespace VehicleDynamics
{
    public interface IBackhoeLoader
    {
        BackhoeLoader.SeatPositionType SeatPosition { get; }

        void SetSeatPosition(BackhoeLoader.SeatPositionType position);
    }
}
