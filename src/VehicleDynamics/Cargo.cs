namespace VehicleDynamics
{
    /// <summary>
    /// The load types and settings that ICargo names.
    /// </summary>
    public class Cargo
    {
        public enum Type
        {
        }

        public enum LoadPosition
        {
        }

        public enum ViscosityMode
        {
        }

        public class Settings
        {
        }
    }
}
