/*
 * Toggles a heavy-load state that sets the excavator's overall speed rate to 0.85 while active and
 * back to 1 when inactive. SetVehicle must run first, because it resolves the excavator.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class HeavyLoadMode : IHeavyLoadMode, IVehicleReliant
    {
        public bool IsActive { get; private set; }
        private IExcavator excavator;
        public void SetActive(bool _enable)
        {
            // The speed rate is set only on a real change, so repeated calls with the same value
            // do nothing.
            if(IsActive != _enable)
            {
                IsActive = _enable;
                var degradation = IsActive ? 0.85f : 1f;
                excavator.SetOverallSpeedRate(this, degradation);
            }
        }
        public void SetVehicle(Vehicle vehicle)
        {
            excavator = vehicle.GetInteriorComponent<IExcavator>();
        }
    }
}
