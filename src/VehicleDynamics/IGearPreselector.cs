/*
 * Picks a gear ahead of the shift, by step or neutral, and reads the gearbox's gear and shifting
 * state.
 */
namespace VehicleDynamics
{
    public interface IGearPreselector
    {
        int PreselectedGear { get; }

        bool HasPreselectedGear { get; }

        void SetBlocked(bool blocked);

        void ResetPreseletedGear();

        void PreselectNeutral();

        void PreselectGear(int delta);

        int GetGear();

        bool IsGearboxShifting();
    }
}
