/*
 * Forwards boom and bucket inputs to a wheel-loader physics control, zeroing them when the engine
 * is off or the arm or bucket is disabled, and exposes joint rotations and positions. Instances
 * come only from CreateIfWheelLoader, which returns null when the vehicle has no
 * WheelLoaderControl.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class WheelLoader : IWheelLoader
    {
        private VehiclePhysics.Specialized.WheelLoaderControl wheelLoaderControl;
        private IEngine engine;

        public static WheelLoader CreateIfWheelLoader(Vehicle vehicle)
        {
            var wheelLoaderControl = vehicle.VehicleBase.GetComponent<VehiclePhysics.Specialized.WheelLoaderControl>();

            if (wheelLoaderControl != null)
            {
                var engine = vehicle.GetInteriorComponent<IEngine>();
                return new WheelLoader(wheelLoaderControl, engine);
            }
            return null;
        }

        private bool armEnabled = true;
        private bool bucketEnabled = true;
		
        private WheelLoader(VehiclePhysics.Specialized.WheelLoaderControl wheelLoaderControl, IEngine engine)
        {
            this.engine = engine;
            this.wheelLoaderControl = wheelLoaderControl;
        }
        public Quaternion BoomLocalRotation
        {
            get {
                return wheelLoaderControl.boomJoint.transform.localRotation;
            }
        }
        public Quaternion BucketLocalRotation
        {
            get {
                return wheelLoaderControl.bucketJoint.transform.localRotation;
            }
        }
        public Quaternion SteeringLocalRotation
        {
            get {
                return wheelLoaderControl.steeringJoint.transform.localRotation;
            }
        }

        public void SetBoomInput(float input)
        {
            // Disabling the arm stops both boom and bucket, while disabling the bucket stops only
            // the bucket. Gating is evaluated at call time, so toggling a flag leaves the last
            // input on the control until the next call.
            wheelLoaderControl.boomInput = engine.IsWorking() && armEnabled ? input : 0f;
        }
        public void SetBucketInput(float input)
        {
            wheelLoaderControl.bucketInput = engine.IsWorking() && armEnabled && bucketEnabled ? input : 0f;
        }

        public float BoomPosition
        {
            get { return wheelLoaderControl.boomPosition; }
        }

        public float BucketPosition
        {
            get { return wheelLoaderControl.bucketPosition; }
        }

        public bool ArmEnabled
        {
            get { return armEnabled; }
            // Setting this does not touch the control, so it takes effect at the next input call.
            set { armEnabled = value; }
        }

        public bool BucketEnabled
        {
            get { return bucketEnabled; }
            set { bucketEnabled = value; }
        }
    }
}
