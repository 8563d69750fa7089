using UnityEngine;

namespace VehicleDynamics
{
    public static class Utils
    {
        /// <summary>
        /// Channel 1, id 3 is non-zero while the engine works.
        /// </summary>
        public static bool IsEngineWorking(VehiclePhysics.VehicleBase vehicle)
        {
            return vehicle.data.Get(Channel.Vehicle, 3) != 0;
        }

        /// <summary>
        /// Channel 1, id 14 is 1 while the gearbox shifts.
        /// </summary>
        public static bool IsGearboxShifting(VehiclePhysics.VehicleBase vehicle)
        {
            return vehicle.data.Get(Channel.Vehicle, 14) == 1;
        }

        /// <summary>
        /// Converts a 0..1 value to the bus scale, where 10000 is full.
        /// </summary>
        public static int Float2ODBII(float value)
        {
            return Mathf.RoundToInt(value * 10000f);
        }
    }
}
