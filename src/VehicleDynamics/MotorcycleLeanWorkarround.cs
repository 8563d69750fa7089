/*
 * Keeps a Vehicle Physics two-wheeler upright and turns it by lean input, taking over the
 * balancing the controller would otherwise do. Each physics step it applies a righting torque
 * against the current roll, narrows the front and rear steering limits as speed rises, and
 * optionally freezes Z rotation while leaning. It also sets a yaw rate and side force from the
 * lean angle. The component stays disabled from Awake until SetVehiclePhysics supplies the
 * motorcycle and rigidbody, so FixedUpdate never runs with them unset.
 */
using UnityEngine;

namespace VehicleDynamics {
    public class MotorcycleLeanWorkarround : MonoBehaviour, IVehiclePhysicsReliant, IMotorcycleLean {

        public WheelTurn frontWheel;

        public WheelTurn rearWheel;

        /// <summary>
        /// Speed at which the steering limits reach their high-speed end: 120 km/h expressed in
        /// m/s, about 33.3.
        /// </summary>
        public float maxSpeed = 120 / 3.6f;

        public bool doConstraints = true;

        public float threshold = 0.1f;

        public bool doAngularSpeed = true;

        public float sideForceFactor = 1;

        public float angularSpeedFactor = 1;

        public bool doKeepVertical = true;

        public float keepVerticalFactor = 1;

        public ForceMode mode = ForceMode.VelocityChange;

        private VehiclePhysics.VPTwoWheelController motorcycle;

        private Rigidbody rb;

        public float LeanInput {
            get; set;
        }

        public float BankAngle {
            get; private set;
        }

        public float SpeedNorm {
            get; private set;
        }

        [System.Serializable]
        public class WheelTurn {
            public int index;
            public float maxAngle;
            public float bias;
            public float cachedValue;

            public float GetSteerAngle(float speedNorm) {
                speedNorm = Mathf.Min(1, speedNorm);
                // The ratio runs from 1 at rest to 0 at maxSpeed and beyond, is shaped by bias and
                // is then scaled by maxAngle; cachedValue keeps the last result.
                float angle = EdyCommonTools.BiasedRatio.BiasedLerpRaw(1 - speedNorm, bias) * maxAngle;
                cachedValue = angle;
                return angle;
            }
        }

        void Awake() {
            enabled = false;
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase v) {
            motorcycle = (VehiclePhysics.VPTwoWheelController) v;
            rb = motorcycle.cachedRigidbody;
            // The controller's own upright-keeping is switched off so it doesn't fight the torque
            // applied in KeepVertical.
            motorcycle.forceKeepVertical = false;
            motorcycle.equilibriumFactor = 0.0f;
            motorcycle.autoEquilibrium = false;

            rearWheel.index = motorcycle.GetWheelIndex(1, VehiclePhysics.VehicleBase.WheelPos.Default);
            enabled = true;
        }

        public void FixedUpdate() {
            if (!motorcycle.initialized) {
                return;
            }

            KeepVertical();

            float speed = motorcycle.speed;
            SpeedNorm = speed / maxSpeed;

            UpdateFrontWheel();
            UpdateRearWheel();
            UpdateConstraints();
            UpdateAngularSpeed();
        }

        private void KeepVertical() {
            BankAngle = QuaternionUtils.GetRoll(motorcycle.cachedTransform.localRotation);
            if (doKeepVertical) {
                // Torque about the local forward axis grows with the roll angle and opposes it.
                rb.AddRelativeTorque(-keepVerticalFactor * BankAngle * Vector3.forward, mode);
            }
        }

        private void UpdateConstraints() {
            if (!doConstraints) {
                return;
            }

            // Rotation about Z is frozen while the absolute lean input exceeds threshold, and
            // released otherwise.
            if (Mathf.Abs(LeanInput) > threshold) {
                rb.constraints = RigidbodyConstraints.FreezeRotationZ;
            } else {
                rb.constraints = RigidbodyConstraints.None;
            }
        }

        private void UpdateAngularSpeed() {
            if (!doAngularSpeed) {
                return;
            }

            // Lean input is scaled to degrees, so an input of 1 means 30 degrees.
            float angle = LeanInput * 30.0f;

            float speed = motorcycle.speed;
            if (speed < 2.0f) {
                return;
            }
            // Blends the effect in between 2 and 5 m/s: 0 at 2 and 1 at 5 and above.
            float speedAmount = Mathf.InverseLerp(2f, 5f, speed);

            float tan = Mathf.Tan(angle * Mathf.Deg2Rad);
            // Yaw rate of a balanced turn, g·tan(angle)/v: 30 degrees at 10 m/s gives 9.81 × 0.577
            // / 10 ≈ 0.57 rad/s.
            float angularSpeed = 9.81f * tan / speed;
            angularSpeed *= speedAmount;

            float orientedAngularSpeed = angularSpeed * angularSpeedFactor;
            Vector3 angularVelocity = motorcycle.transform.InverseTransformDirection(rb.angularVelocity);
            // Only the local yaw component is replaced; roll and pitch rates are kept.
            angularVelocity.y = orientedAngularSpeed;
            rb.angularVelocity = motorcycle.transform.TransformDirection(angularVelocity);

            // The side force m·v·ω supplies the centripetal push for that yaw rate.
            float sideForce = rb.mass * speed * angularSpeed * sideForceFactor;
            rb.AddRelativeForce(Vector3.right * sideForce);
        }

        private void UpdateFrontWheel() {
            float angle = frontWheel.GetSteerAngle(SpeedNorm);
            // Sets the controller's steering limit, not a steer angle.
            motorcycle.maxSteerAngle = angle;
        }

        private void UpdateRearWheel() {
            VehiclePhysics.VehicleBase.WheelState rearState = motorcycle.wheelState[rearWheel.index];
            float angle = rearWheel.GetSteerAngle(SpeedNorm);
            // The rear wheel steers against the lean input, within a limit that shrinks with
            // speed.
            rearState.steerAngle = -LeanInput * angle;
        }
    }
}
