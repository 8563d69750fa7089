/*
 * Each physics step, pushes the vehicle along its local forward axis with an acceleration that
 * falls linearly with speed, scaled by an input between -1 and 1. Nothing is applied while the
 * kickstand is mounted. SetVehicle must run before the first FixedUpdate.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class ManeuverController : MonoBehaviour, IVehicleReliant, IManeuver
    {
        [SerializeField]
        private float slope = -5;
        [SerializeField]
        private float maxForce = 10;
        [SerializeField]
        private float maxSpeed = 5/3.6f;

        [Range(-1f, 1f)]
        public float input;
        private VehiclePhysics.VehicleBase vehicle;
        private IKickstand kickstand;

        public float Input
        {
            get
            {
                return input;
            }
        }

        public float RawForce
        {
            get;
            private set;
        }

        public Vector3 ResultForce
        {
            get;
            private set;
        }


        public void FixedUpdate () 
        {
            if (kickstand.IsMounted)
            {
                RawForce = 0f;
                ResultForce = Vector3.zero;
            }
            else
            {
                var speed = this.vehicle.speed;
                this.RawForce = GetForce(speed);
                this.ResultForce = this.RawForce * input * Vector3.forward;
                // ForceMode.Acceleration ignores the rigidbody's mass.
                vehicle.cachedRigidbody.AddRelativeForce(ResultForce, ForceMode.Acceleration);
            }
        }

        public float GetForce(float speed) 
        {
            // Force is zero at maxSpeed and rises as speed falls. With slope -5 and maxSpeed about
            // 1.39, rest gives about 6.94, and the result is capped at maxForce 10. Speeds above
            // maxSpeed give a negative force.
            var forceAtRest = -slope * maxSpeed;
            var force = slope * speed + forceAtRest;
            force = Mathf.Min(maxForce, force);
            return force;
        }

        public void SetInput(float input)
        {
            this.input = input;
        }


        public void SetVehicle(Vehicle v)
        {
            this.vehicle = v.VehicleBase;
            this.kickstand = v.GetInteriorComponent<IKickstand>();
        }
    }
}
