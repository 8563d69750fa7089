// Stand-in for the vehicle physics' diesel-electric controller (VehiclePhysics.Specialized): its speed-hold
// modes, which the truck panel shows. Other members of the controller are declared beside the vehicle
// stand-ins.
namespace VehiclePhysics.Specialized
{
    public partial class VPDieselElectricController
    {
        public enum AutoSpeedMode
        {
            Off,
            Cruise,
            Retarder
        }
    }
}
