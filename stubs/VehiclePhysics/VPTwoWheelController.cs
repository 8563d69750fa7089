// Stand-in for the vehicle physics package's two-wheeler controller (VehiclePhysics.VPTwoWheelController)
// and the wheel members of its VehicleBase: one wheel per axle (0 front, 1 rear) with its steer angle,
// the built-in balance settings and the steering limit that the vehicle's code writes. It balances and
// steers nothing by itself.
using UnityEngine;

namespace VehiclePhysics
{
    public partial class VehicleBase
    {
        public enum WheelPos { Default, Left, Right }

        public class WheelState
        {
            public float steerAngle;
        }

        public WheelState[] wheelState = new WheelState[0];

        /// <summary>Set once the vehicle has built its wheels (when it is enabled).</summary>
        public bool initialized;

        public Transform cachedTransform => transform;
    }

    public partial class VPTwoWheelController : VehicleBase
    {
        public bool forceKeepVertical = true;
        public float equilibriumFactor = 1f;
        public bool autoEquilibrium = true;
        public float maxSteerAngle = 35f;

        private void OnEnable()
        {
            wheelState = new[] { new WheelState(), new WheelState() };
            initialized = true;
        }

        /// <summary>A two-wheeler has one wheel per axle, so the axle's wheel is at the axle's index whatever the position.</summary>
        public int GetWheelIndex(int axle, WheelPos position)
        {
            return axle;
        }
    }
}
