// Stand-in for the vehicle physics package's dump body control
// (VehiclePhysics.Specialized.DumperControl): the input and rates that the vehicle's code writes,
// the dump position (set by the scene or the test) and the dump body's joint.
using UnityEngine;

namespace VehiclePhysics.Specialized
{
    public partial class DumperControl : MonoBehaviour
    {
        public float input;
        public float extendRate = 0.1f;
        public float contractRate = 0.1f;
        public float position;
        public Transform dumpBodyJoint;
    }
}
