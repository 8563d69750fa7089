// Stand-in for the vehicle physics package's wheel loader arm control
// (VehiclePhysics.Specialized.WheelLoaderControl): the boom and bucket inputs that the vehicle's code
// writes, the boom and bucket positions (set by the scene or the test) and the arm's joints.
using UnityEngine;

namespace VehiclePhysics.Specialized
{
    public partial class WheelLoaderControl : MonoBehaviour
    {
        public float boomInput;
        public float bucketInput;
        public float boomPosition;
        public float bucketPosition;
        public Transform boomJoint;
        public Transform bucketJoint;
        public Transform steeringJoint;
    }
}
