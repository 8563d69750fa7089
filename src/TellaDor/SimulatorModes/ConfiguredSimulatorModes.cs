using TellaDor.Configuration;
using Zenject;

namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The mode named by the configuration's SimulatorMode value: Instructor, Simulation or Replay.
    /// </summary>
    public class ConfiguredSimulatorModes : ISimulatorModes
    {
        [Inject] private IConfiguration _configuration;

        public bool IsInstructorMode() => Mode == "Instructor";

        public bool IsSimulationMode() => Mode == "Simulation";

        public bool IsReplayMode() => Mode == "Replay";

        private string Mode => _configuration.GetStrValue("SimulatorMode");
    }
}
