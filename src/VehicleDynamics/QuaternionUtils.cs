using UnityEngine;

namespace VehicleDynamics
{
    public static class QuaternionUtils
    {
        /// <summary>
        /// Signed rotation about the local forward (z) axis in degrees, -180..180.
        /// </summary>
        public static float GetRoll(Quaternion rotation)
        {
            return Mathf.DeltaAngle(0f, rotation.eulerAngles.z);
        }
    }
}
