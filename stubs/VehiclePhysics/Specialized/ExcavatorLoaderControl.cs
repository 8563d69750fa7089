// Stand-in for the vehicle physics package's excavator/loader arm control
// (VehiclePhysics.Specialized.ExcavatorLoaderControl): the joint inputs, rates and gravity factors
// that the vehicle's code writes, the auto levelling switch, the joint positions (set by the scene or
// the test) and the joints' transforms.
using UnityEngine;

namespace VehiclePhysics.Specialized
{
    public partial class ExcavatorLoaderControl : MonoBehaviour
    {
        public float swingInput;
        public float boomInput;
        public float armInput;
        public float rearBucketInput;
        public float frontBucketInput;

        public float swingRate = 0.3f;
        public float boomExtendRate = 0.2f;
        public float boomContractRate = 0.2f;
        public float armExtendRate = 0.25f;
        public float armContractRate = 0.25f;
        public float rearBucketExtendRate = 0.4f;
        public float rearBucketContractRate = 0.4f;
        public float frontBucketExtendRate = 0.4f;
        public float frontBucketContractRate = 0.4f;

        public float swingInputGravity = 3f;
        public float boomInputGravity = 3f;
        public float armInputGravity = 3f;
        public float rearBucketInputGravity = 3f;
        public float frontBucketInputGravity = 3f;

        public bool autoLeveling;

        public float swingPosition;
        public float boomPosition;
        public float armPosition;
        public float rearBucketPosition;
        public float frontBucketPosition;

        public Transform swingJoint;
        public Transform boomJoint;
        public Transform armJoint;
        public Transform rearBucketJoint;
        public Transform frontBucketJoint;
    }
}
