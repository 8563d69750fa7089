/*
 * Shared joint logic for excavator-style arms driven by the VPP ExcavatorLoaderControl. It caches
 * each joint's base rates, rescales them by per-joint and global speed factors, and tracks the
 * blockers and collision contacts that derived classes check before passing input on.
 * SetVehicleInParent must run first: it fetches the engine and control, hooks each
 * CollisionChecker's OnCollision event, creates the blocker and rate collections, then caches
 * joint info. Each collision event copies contact points into the per-joint values, and
 * IsAffectedByCollision later tests a requested direction against them. While any contact exists,
 * input gravity is raised to 100 and hydraulic compression is reset.
 */
using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
public partial class Excavator
{
    /// <summary>
    /// Checked by the derived input setters; when false every joint input is forced to 0.
    /// </summary>
    public bool Enabled { get; set; } = true;
    protected ExcavatorLoaderControl excavatorControl;
    /// <summary>
    /// True while at least one blocker is registered through SetBlocked.
    /// </summary>
    protected bool isBlocked = false;
    ExcavatorSettings settings;
    IEngine engine;

    private CollisionChecker[] collisionCheckers;
    /// <summary>
    /// Product of every rate registered through SetOverallSpeedRate; 1 when none are registered.
    /// </summary>
    private float overallSpeedRate = 1;
    System.Collections.Generic.List<object> blockersList;
    System.Collections.Generic.Dictionary<object, float> rateModifiersDict;

    protected void SetVehicleInParent(Vehicle vehicle)
    {
        engine = vehicle.GetInteriorComponent<IEngine>();

        excavatorControl = vehicle.VehicleBase.GetComponent<ExcavatorLoaderControl>();

        // Passing true includes inactive children, so the checker order (swing, boom, arm, rear
        // bucket, optional fifth) must match the hierarchy.
        collisionCheckers = vehicle.VehicleBase.GetComponentsInChildren<CollisionChecker>(true);
        foreach (CollisionChecker cc in collisionCheckers)
        {
            cc.OnCollision += OnCollision;
        }

        blockersList = new System.Collections.Generic.List<object>();
        rateModifiersDict = new System.Collections.Generic.Dictionary<object, float>();
        // Must come after excavatorControl is fetched, because caching reads the control's current
        // rates as the base values.
        CacheJointsInfo(vehicle);
    }

    protected void SetSettings(ExcavatorSettings _settings)
    {
        this.settings = _settings;
    }

    public void SetSwingSpeedRate(float value)
    {
        SwingValues.modifiedSpeedRate = value;
        // Swing has a single rate, so only its extend base is used.
        this.excavatorControl.swingRate = SwingValues.baseExtendRate * SwingValues.modifiedSpeedRate * overallSpeedRate;
    }

    public void SetBoomSpeedRate(float value)
    {
        BoomValues.modifiedSpeedRate = value;
        this.excavatorControl.boomContractRate = BoomValues.baseContractRate * BoomValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.boomExtendRate = BoomValues.baseExtendRate * BoomValues.modifiedSpeedRate * overallSpeedRate;
    }

    public void SetArmSpeedRate(float value)
    {
        ArmValues.modifiedSpeedRate = value;
        this.excavatorControl.armContractRate = ArmValues.baseContractRate * ArmValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.armExtendRate = ArmValues.baseExtendRate * ArmValues.modifiedSpeedRate * overallSpeedRate;
    }

    public bool AguilonMode { get; private set; }

    public void SetAguilonMode(bool _enable)
    {
        AguilonMode = _enable;
    }

    /// <summary>
    /// Blockers form a set: adding the same object twice or removing an absent one changes nothing,
    /// so one release per blocker clears it.
    /// </summary>
    public void SetBlocked(object blocker, bool blocked)
    {
        if (blocked)
        {
            if (!blockersList.Contains(blocker))
            {
                blockersList.Add(blocker);
            }
        }
        else
        {
            if (blockersList.Contains(blocker))
            {
                blockersList.Remove(blocker);
            }
        }
        if (isBlocked != blockersList.Count > 0)
        {
            isBlocked = blockersList.Count > 0;

        }
    }

    /// <summary>
    /// Each identity keeps its own factor until overwritten, so passing 1 for an identity cancels
    /// its effect. Example: factors 0.5 and 0.8 give overallSpeedRate 0.4, and a boom base contract
    /// rate of 2 with modified rate 1 becomes 0.8.
    /// </summary>
    public void SetOverallSpeedRate(object identity, float rate)
    {
        if (!rateModifiersDict.ContainsKey(identity))
        {
            rateModifiersDict.Add(identity, rate);
        }
        else
        {
            rateModifiersDict[identity] = rate;
        }

        // Rebuilt from scratch on every call so that an updated factor replaces its old value
        // instead of compounding.
        overallSpeedRate = 1;
        foreach (float rt in rateModifiersDict.Values)
        {
            overallSpeedRate *= rt;
        }

        this.excavatorControl.swingRate = SwingValues.baseExtendRate * SwingValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.boomContractRate = BoomValues.baseContractRate * BoomValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.boomExtendRate = BoomValues.baseExtendRate * BoomValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.armContractRate = ArmValues.baseContractRate * ArmValues.modifiedSpeedRate * overallSpeedRate;
        this.excavatorControl.armExtendRate = ArmValues.baseExtendRate * ArmValues.modifiedSpeedRate * overallSpeedRate;
    }

    public float GetSwingInput()
    {
        return this.excavatorControl.swingInput;
    }

    public float GetBoomInput()
    {
        return this.excavatorControl.boomInput;
    }

    public float GetArmInput()
    {
        return this.excavatorControl.armInput;
    }

    public float SwingPosition
    {
        get
        {
            return this.excavatorControl.swingPosition;
        }
    }

    public float BoomPosition
    {
        get
        {
            return this.excavatorControl.boomPosition;
        }
    }

    public float ArmPosition
    {
        get
        {
            return this.excavatorControl.armPosition;
        }
    }

    public Quaternion SwingLocalRotation
    {
        get
        {
            return this.excavatorControl.swingJoint.transform.localRotation;
        }
    }

    public Quaternion BoomLocalRotation
    {
        get
        {
            return this.excavatorControl.boomJoint.transform.localRotation;
        }
    }

    public Quaternion ArmLocalRotation
    {
        get
        {
            return this.excavatorControl.armJoint.transform.localRotation;
        }
    }

    public bool IsSwingWorking()
    {
        return SwingValues.isWorking;
    }

    public bool IsBoomWorking()
    {
        return BoomValues.isWorking;
    }

    public bool IsArmWorking()
    {
        return ArmValues.isWorking;
    }

    public bool IsBucketWorking()
    {
        return RearBucketValues.isWorking;
    }

    protected bool IsOn()
    {
        return this.engine.IsWorking();
    }

    /// <summary>
    /// The settings flag overrides the runtime toggle, so SetAguilonMode(false) has no effect when
    /// it is set.
    /// </summary>
    protected bool IsAguilonModeResolve()
    {
        if (settings.isAguilonModeAlwaysActive)
        {
            return true;
        }
        return AguilonMode;
    }

    protected enum Joint
    {
        Swing,
        Boom,
        Arm,
        Bucket
    }

    /// <summary>
    /// Applies the 0.1 dead zone to each axis separately, e.g. (0.05, 0.3, -0.1) becomes (0, 0.3,
    /// 0).
    /// </summary>
    protected Vector3 RoundToZero(Vector3 value)
    {
        return new Vector3(RoundToZero(value.x), RoundToZero(value.y), RoundToZero(value.z));
    }

    /// <summary>
    /// Reads the rates currently on the control as the base values. Calling it again after rates
    /// were scaled would bake the scaling into the base.
    /// </summary>
    private void CacheJointsInfo(Vehicle vehicle)
    {
        // Swing
        SwingValues.baseExtendRate = this.excavatorControl.swingRate;
        SwingValues.baseGravityFactor = this.excavatorControl.swingInputGravity;
        // miscellaneousTransforms must hold at least four entries, used in order for swing, boom,
        // arm and rear bucket direction checks.
        SwingValues.directionTransform = vehicle.VehicleBase.GetComponent<VPPIntegration>().miscellaneousTransforms[0];
        // Resets the modified rate to 1 and pushes base times overall rate back to the control.
        this.SetSwingSpeedRate(1);

        // Boom
        BoomValues.baseExtendRate = this.excavatorControl.boomExtendRate;
        BoomValues.baseContractRate = this.excavatorControl.boomContractRate;
        BoomValues.baseGravityFactor = this.excavatorControl.boomInputGravity;
        BoomValues.directionTransform = vehicle.VehicleBase.GetComponent<VPPIntegration>().miscellaneousTransforms[1];
        this.SetBoomSpeedRate(1);

        // Arm
        ArmValues.baseExtendRate = this.excavatorControl.armExtendRate;
        ArmValues.baseContractRate = this.excavatorControl.armContractRate;
        ArmValues.baseGravityFactor = this.excavatorControl.armInputGravity;
        ArmValues.directionTransform = vehicle.VehicleBase.GetComponent<VPPIntegration>().miscellaneousTransforms[2];
        this.SetArmSpeedRate(1);

        // RearBucket
        RearBucketValues.baseExtendRate = this.excavatorControl.rearBucketExtendRate;
        RearBucketValues.baseContractRate = this.excavatorControl.rearBucketContractRate;
        RearBucketValues.baseGravityFactor = this.excavatorControl.rearBucketInputGravity;
        RearBucketValues.directionTransform = vehicle.VehicleBase.GetComponent<VPPIntegration>().miscellaneousTransforms[3];

        // FrontBucket
        FrontBucketValues.baseExtendRate = this.excavatorControl.frontBucketExtendRate;
        FrontBucketValues.baseContractRate = this.excavatorControl.frontBucketContractRate;
        FrontBucketValues.baseGravityFactor = this.excavatorControl.frontBucketInputGravity;
    }

    /// <summary>
    /// Slots 0 to 3 map to swing, boom, arm and rear bucket; a zero point means that checker has no
    /// contact.
    /// </summary>
    private void OnCollision()
    {
        SwingValues.collisionPoint = collisionCheckers[0].CollisionPoint;
        SwingValues.collisionNormal = collisionCheckers[0].CollisionNormal;
        BoomValues.collisionPoint = collisionCheckers[1].CollisionPoint;
        BoomValues.collisionNormal = collisionCheckers[1].CollisionNormal;
        ArmValues.collisionPoint = collisionCheckers[2].CollisionPoint;
        ArmValues.collisionNormal = collisionCheckers[2].CollisionNormal;
        RearBucketValues.collisionPoint = collisionCheckers[3].CollisionPoint;
        RearBucketValues.collisionNormal = collisionCheckers[3].CollisionNormal;

        // With a fifth checker, both bucket contacts count: the point is the average of the
        // non-zero ones and the normal is their normalized sum.
        if (collisionCheckers.Length == 5)
        {
            RearBucketValues.collisionPoint = CalculateMidPoint( collisionCheckers[3].CollisionPoint, collisionCheckers[4].CollisionPoint);
            RearBucketValues.collisionNormal += collisionCheckers[4].CollisionNormal;
            RearBucketValues.collisionNormal.Normalize();
        }

        // Friction is on while any joint reports a contact point, and off only when all four are
        // zero.
        CollisionFriction(SwingValues.collisionPoint + BoomValues.collisionPoint + ArmValues.collisionPoint + RearBucketValues.collisionPoint !=
            Vector3.zero);
    }

    /// <summary>
    /// Contacts are checked from the bucket inward and stop at the joint being moved. A joint is
    /// stopped by contacts on itself and on every link further out: Bucket checks only the bucket,
    /// Arm checks bucket and arm, Boom adds boom, and Swing checks all four. All checks use the
    /// moving joint's transform.
    /// </summary>
    protected bool IsAffectedByCollision(Vector3 directionToCheck, Joint checkingJoint, Transform directionTransform)
    {
        if (JointAffectedByCollision(directionToCheck, RearBucketValues.collisionPoint, RearBucketValues.collisionNormal, directionTransform))
        {
            return true;
        }

        if (checkingJoint == Joint.Bucket)
            return false;

        if (JointAffectedByCollision(directionToCheck, ArmValues.collisionPoint, ArmValues.collisionNormal, directionTransform))
        {
            return true;
        }

        if (checkingJoint == Joint.Arm)
            return false;

        if (JointAffectedByCollision(directionToCheck, BoomValues.collisionPoint, BoomValues.collisionNormal, directionTransform))
        {
            return true;
        }

        if (checkingJoint == Joint.Boom)
            return false;

        if (JointAffectedByCollision(directionToCheck, SwingValues.collisionPoint, SwingValues.collisionNormal, directionTransform))
        {
            return true;
        }

        return false;
    }

    private bool JointAffectedByCollision(Vector3 _direction, Vector3 _collisionPoint, Vector3 _collisionNormal, Transform _transform)
    {
        // A zero point is the no-contact marker, so a real contact exactly at the world origin is
        // ignored.
        if (_collisionPoint == Vector3.zero)
        {
            return false;
        }

        var directionToCollision = Vector3.Normalize(_collisionPoint - _transform.position);
        // Subtracting the surface normal tilts the vector further toward the surface, so a contact
        // counts against moves that push into it.
        var collisionVectorNormalized = Vector3.Normalize(directionToCollision - _collisionNormal);

        Debug.DrawRay(_transform.position, collisionVectorNormalized, Color.blue);
        Debug.DrawRay(_transform.position, directionToCollision, Color.red);
        Debug.DrawRay(_transform.position, -_collisionNormal, Color.yellow);

        // Converted into the joint's local axes so it can be compared with the local directions
        // the callers pass (±right for swing, ±up for the others).
        Vector3 localCollisionVector = _transform.InverseTransformDirection(collisionVectorNormalized);


        // A move is blocked when any local axis of the contact vector has the same sign as the
        // requested direction on that axis; a side move (the swing, which turns about y) takes the
        // sign of z too, since a contact behind the pivot moves the other way.
        if (localCollisionVector.x * localCollisionVector.z * _direction.x > 0)
        {
            return true;
        }

        // Example: moving the boom up passes direction (0,1,0); a local contact vector with y =
        // 0.6 gives 0.6 > 0, so the move is blocked.
        if (localCollisionVector.y * _direction.y > 0)
        {
            return true;
        }


        if (localCollisionVector.z * _direction.z > 0)
        {
            return true;
        }

        return false;


    }

    private void CollisionFriction(bool enable)
    {
        // A gravity factor of 100 replaces the cached ones while in contact; when contact ends,
        // each joint gets its own base factor back.
        this.excavatorControl.swingInputGravity = enable ? 100 : SwingValues.baseGravityFactor;
        this.excavatorControl.armInputGravity = enable ? 100 : ArmValues.baseGravityFactor;
        this.excavatorControl.boomInputGravity = enable ? 100 : BoomValues.baseGravityFactor;
        this.excavatorControl.rearBucketInputGravity = enable ? 100 : RearBucketValues.baseGravityFactor;
        this.excavatorControl.frontBucketInputGravity = enable ? 100 : FrontBucketValues.baseGravityFactor;

        // Clearing compression on each contact event restarts the boom's ramp in
        // HydraulicCompresionFactor from zero.
        if (enable)
        {
            ArmValues.hydraulicCompressionLevel = 0;
            BoomValues.hydraulicCompressionLevel = 0;
            RearBucketValues.hydraulicCompressionLevel = 0;
            FrontBucketValues.hydraulicCompressionLevel = 0;
        }
    }

    /// <summary>
    /// Values with magnitude up to and including 0.1 become 0; anything larger is returned
    /// unchanged.
    /// </summary>
    private float RoundToZero(float value)
    {
        if (Mathf.Abs(value) > 0.1f)
        {
            return value;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Averages only the non-zero points: one zero point returns the other unchanged, two give
    /// their midpoint, and both zero return zero.
    /// </summary>
    private Vector3 CalculateMidPoint(Vector3 vectorOne, Vector3 VectorTwo)
    {
        float divisorMin = 0;
        divisorMin += vectorOne != Vector3.zero ? 1 : 0;
        divisorMin += VectorTwo != Vector3.zero ? 1 : 0;

        if (divisorMin <= 0)
            return Vector3.zero;

        return (vectorOne + VectorTwo) / divisorMin;
    }

    /// <summary>
    /// Builds a pressure ramp per joint while input is held, stored through ref in the joint's own
    /// values so it persists between frames.
    /// </summary>
    protected float HydraulicCompresionFactor(float input, ref JointPhysicsValues joint)
    {
        input = Mathf.Abs(input);

        // Inputs below 0.1 in magnitude count as released and drop the ramp back to zero.
        if (input < 0.1f)
        {
            joint.hydraulicCompressionLevel = 0;
        }
        else
        {
            // Grows by input times frame time, clamped to 0–1. With input 1 it reaches 0.5 after
            // half a second and 1 after one second.
            joint.hydraulicCompressionLevel = Mathf.Clamp01(joint.hydraulicCompressionLevel + (input * Time.deltaTime));
        }

        // Squaring makes the ramp slow at first: level 0.5 yields factor 0.25, and level 1 yields
        // 1.
        return Mathf.Pow(joint.hydraulicCompressionLevel, 2);
    }
}
}
