/*
 * Forwards left and right stabilizer inputs to the physics control, zeroing them while the engine
 * is not working. Positions are reported both as ratios and as joint world positions. Instances
 * come only from CreateIfVehicleHasStabilizers, which returns null when the physics vehicle has no
 * StabilizersControl.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class Stabilizers : IStabilizers
    {
        private VehiclePhysics.Specialized.StabilizersControl stabilizersControl;
        private IEngine engine;

        public float LefttInput { get; private set; }
        public float RightInput { get; private set; }

        public static Stabilizers CreateIfVehicleHasStabilizers(Vehicle vehicle)
        {
            var stabilizersControl = vehicle.VehicleBase.GetComponent<VehiclePhysics.Specialized.StabilizersControl>();

            if (stabilizersControl != null)
            {
                var engine = vehicle.GetInteriorComponent<IEngine>();
                return new Stabilizers(stabilizersControl, engine);
            }
            return null;
        }

        private Stabilizers(VehiclePhysics.Specialized.StabilizersControl stabilizersControl, IEngine engine)
        {
            this.stabilizersControl = stabilizersControl;
            this.engine = engine;
        }

        public void SetLeftInput(float input)
        {
            // The gated value is stored, so IsMoving sees zero when the engine is off. An engine
            // stop does not zero the control until the next call.
            LefttInput = engine.IsWorking() ? input : 0f;
            stabilizersControl.leftInput = LefttInput;
           
        }

        public void SetRightInput(float input)
        {
            RightInput = engine.IsWorking() ? input : 0f;
            stabilizersControl.rightInput = RightInput;
        }
        public float LeftPositionRatio
        {
            get { return stabilizersControl.leftPosition; }
        }

        public float RightPositionRatio
        {
            get { return stabilizersControl.rightPosition; }
        }

        public Vector3 LeftPosition
        {
            get { return stabilizersControl.leftStabilizer.joint.transform.position; }
        }

        public Vector3 RightPosition
        {
            get { return stabilizersControl.rightStabilizer.joint.transform.position; }
        }

        public bool IsMoving()
        {
            // A side is moving when its input pushes toward an end not yet reached. For example,
            // input 0.5 at ratio 1 is not moving. The && operators bind before ||.
            var isLeftMoving = LefttInput > 0 && (LeftPositionRatio < 1f) || LefttInput < 0 && (LeftPositionRatio > 0f);
            var isRightMoving = RightInput > 0 && (RightPositionRatio < 1f) || RightInput < 0 && (RightPositionRatio > 0f);
            return isLeftMoving || isRightMoving;
        }
    }
}
