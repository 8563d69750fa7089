namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The station's mode: instructor, simulation or replay.
    /// </summary>
    public interface ISimulatorModes
    {
        bool IsInstructorMode();
        bool IsSimulationMode();
        bool IsReplayMode();
    }
}
