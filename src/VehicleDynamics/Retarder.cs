/*
 * Exposes the physics retarder's max and peak torque settings for reading and writing.
 * SetVehiclePhysics looks up the retarder among the vehicle's internal objects.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class Retarder : IRetarder, IInternalObjectReliant, IVehiclePhysicsReliant
    {
        private VehiclePhysics.Retarder retarder;
        private VehiclePhysics.VehicleBase vehicle;

        /// <summary>
        /// MaxTorque and PeakTorque dereference the settings directly, so check this first.
        /// </summary>
        public bool HasSettings { get { return retarder != null && retarder.settings != null; } }

        public float MaxTorque
        {
            get
            {
                return retarder.settings.maxTorque;
            }
                set
            {
                retarder.settings.maxTorque = value;
            }
        }
        public float PeakTorque
        {
            get
            {
                return retarder.settings.peakTorque;
            }
            set
            {
                retarder.settings.peakTorque = value;
            }
        }
        public void SetVehiclePhysics(VehiclePhysics.VehicleBase v)
        {
            vehicle = v;
            GetInternalObject();
        }
        public void GetInternalObject()
        {
            // A direct cast: a lookup result of another type throws, while null stays null.
            retarder = (VehiclePhysics.Retarder)vehicle.GetInternalObject(typeof(VehiclePhysics.Retarder));
        }
    }
}
