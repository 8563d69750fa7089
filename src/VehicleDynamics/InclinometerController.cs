using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Reports roll and pitch in signed degrees and records the largest absolute values seen.
    /// </summary>
    public class InclinometerController : IInclinometer, IComponent
    {
        VehiclePhysics.VehicleBase v;
        private float maxR;
        private float maxP;
        public InclinometerController(Vehicle vehicle)
        {
            v = vehicle.VehicleBase;
        }
        /// <summary>
        /// Created only for vehicles that have a Chains component; otherwise returns null.
        /// </summary>
        public static InclinometerController CreateIfPickup(Vehicle vehicle)
        {
            if (vehicle.GetComponent<Chains>() != null)
            {
                return new InclinometerController(vehicle);
            }

            return null;
        }
		
        /// <summary>
        /// Maxima are updated only when this getter is read, so peaks between reads are missed.
        /// </summary>
        public float Rolling
        {
            get {			
                var r = v.transform.rotation.eulerAngles.z;

                // Converts Unity's 0..360 euler angles to -180..180, e.g. 350 becomes -10, then
                // the sign is flipped so the reported roll is 10.
                if (r > 180)
                {
                    r -= 360;
                }
                var tempRoll = r;
                if(tempRoll < 0)
                {
                    tempRoll *= -1f;
                }
                if(tempRoll > maxR)
                {
                    maxR = tempRoll;
                }
                if (maxR > 180f)
                {
                    maxR = 180f;
                }
                return -1 * r; 
            }
        }

        public float Pitching
        {
            get {
                var p = v.transform.rotation.eulerAngles.x;

                if (p > 180)
                {
                    p -= 360;
                }

                var tempPitch = p;
                if (tempPitch < 0)
                {
                    tempPitch *= -1f;
                }
                if (tempPitch > maxP)
                {
                    maxP = tempPitch;
                }
                if (maxP > 180f)
                {
                    maxP = 180f;
                }
                return -1 * p; 
            }
        }
        public float MaxRolling
        {
            get
            {
                return maxR;
            }
        }
        public float MaxPitching
        {
            get
            {
                return maxP;
            }
        }
    }
}
