/*
 * Reports the vehicle body's roll and pitch in signed degrees and keeps the largest absolute
 * values seen. Only reads of Rolling or Pitching update the maxima, so MaxRolling and MaxPitching
 * reflect just the angles that were actually read.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class InclinometerController : IInclinometer, IComponent
    {
        VehiclePhysics.VehicleBase v;
        private float maxRoll;
        private float maxPitch;
        public InclinometerController(Vehicle vehicle)
        {
            v = vehicle.VehicleBase;
        }
        /// <summary>
        /// Returns null when the vehicle has no Chains component, so callers must check the result.
        /// </summary>
        public static InclinometerController CreateIfPickup(Vehicle vehicle)
        {
            if (vehicle.GetComponent<Chains>() != null)
            {
                return new InclinometerController(vehicle);
            }

            return null;
        }
		
        public float Rolling
        {
            get {			
                // Unity Euler angles run from 0 to 360 and are remapped to -180..180. For example,
                // 350 becomes -10, which is returned negated as 10.
                var r = v.transform.rotation.eulerAngles.z;

                if (r > 180)
                {
                    r -= 360;
                }
                var absRoll = r;
                if(absRoll < 0)
                {
                    absRoll *= -1f;
                }
                if(absRoll > maxRoll)
                {
                    maxRoll = absRoll;
                }
                if (maxRoll > 180f)
                {
                    maxRoll = 180f;
                }
                return -1 * r; 
            }
        }

        public float Pitching
        {
            get {
                // Pitch uses the same remapping and sign flip as roll, on the x axis.
                var p = v.transform.rotation.eulerAngles.x;

                if (p > 180)
                {
                    p -= 360;
                }

                var absPitch = p;
                if (absPitch < 0)
                {
                    absPitch *= -1f;
                }
                if (absPitch > maxPitch)
                {
                    maxPitch = absPitch;
                }
                if (maxPitch > 180f)
                {
                    maxPitch = 180f;
                }
                return -1 * p; 
            }
        }
        public float MaxRolling
        {
            get
            {
                return maxRoll;
            }
        }
        public float MaxPitching
        {
            get
            {
                return maxPitch;
            }
        }
    }
}
