using UnityEngine;

namespace VehicleDynamics
{
public partial class Excavator : IExcavator
{
    /// <summary>
    /// What the excavator keeps per joint: the authored rates and gravity factor, the transform that
    /// collision directions are read in, the joint's contact, the hydraulic compression built
    /// against it, whether it is being worked and its own speed rate modifier.
    /// </summary>
    protected struct JointPhysicsValues
    {
        public float baseExtendRate;
        public float baseContractRate;
        public float baseGravityFactor;
        public Transform directionTransform;
        public Vector3 collisionPoint;
        public Vector3 collisionNormal;
        public float hydraulicCompressionLevel;
        public bool isWorking;
        public float modifiedSpeedRate;
    }

    protected JointPhysicsValues SwingValues;
    protected JointPhysicsValues BoomValues;
    protected JointPhysicsValues ArmValues;
    protected JointPhysicsValues RearBucketValues;
    protected JointPhysicsValues FrontBucketValues;
}
}
