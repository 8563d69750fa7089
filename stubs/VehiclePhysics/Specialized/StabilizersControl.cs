// Stand-in for the vehicle physics package's stabilizer legs control
// (VehiclePhysics.Specialized.StabilizersControl): the left and right inputs that the vehicle's code
// writes, the legs' positions from 0 (up) to 1 (down), set by the scene or the test, and their joints.
using UnityEngine;

namespace VehiclePhysics.Specialized
{
    public partial class StabilizersControl : MonoBehaviour
    {
        public float leftInput;
        public float rightInput;
        public float leftPosition;
        public float rightPosition;
        public Stabilizer leftStabilizer = new Stabilizer();
        public Stabilizer rightStabilizer = new Stabilizer();

        public partial class Stabilizer
        {
            public Transform joint;
        }
    }
}
