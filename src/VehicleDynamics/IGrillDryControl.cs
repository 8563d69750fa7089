/*
 * Reports whether the grills are drying and switches the dryer on or off.
 */
namespace VehicleDynamics
{
    public interface IGrillDryControl : IVehiclePhysicsReliant
    {
        bool GrillsAreDrying();

        void SetDryer(bool dryerEnabled);
    }
}
