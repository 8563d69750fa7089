/*
 * Serves the scene-assigned main vehicle wrapped in a VehicleInstance, which is built on the first
 * read of MainVehicle and then cached.
 */
using TellaDor.Core;

namespace VehicleDynamics
{
    /// <summary>
    /// Holds the station's main vehicle, the one the scene names.
    /// </summary>
    public class VehicleService : MonoService, IVehicleService
    {
        public Vehicle mainVehicle;

        private VehicleInstance _mainVehicle;

        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;

        public override string ServiceName => "VehicleService";

        public VehicleInstance MainVehicle
        {
            get
            {
                // Returns null while the field is unset; once the vehicle is wrapped, a later
                // reassignment of the field is not picked up.
                if (_mainVehicle == null && mainVehicle != null)
                {
                    _mainVehicle = new VehicleInstance(mainVehicle);
                }
                return _mainVehicle;
            }
        }
    }
}
