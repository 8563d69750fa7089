/*
 * Sets the fast-idle RPM of a hydraulic tracked vehicle from a power mode, a breakdown flag and an
 * idling timer, and scales the excavator and track speed rates for each mode. SetMode,
 * SetBreakdownBehaviour and UpdateIdlingMode all send their changes through OnModeChanged.
 * UpdateHydraulicsRpmFeedback can then overwrite the idle RPM on each call, depending on whether
 * the hydraulics draw energy. SetVehiclePhysics and SetVehicle must both run before any other
 * call, since they resolve the controller, energy provider, excavator and tracks.
 */
using UnityEngine;

namespace VehicleDynamics
{

    public class HydraulicRPMControl : IHydraulicRPMControl, IVehiclePhysicsReliant, IInternalObjectReliant, IVehicleReliant
    {
        public enum Mode : int { ECO = 0, POWER = 1, HIGH_POWER = 2 }
        private Mode currentMode = Mode.POWER;
        /// <summary>
        /// The cap only limits values from above; negative accelerator values pass through
        /// unchanged.
        /// </summary>
        private float acceleratorCap = 1f;
        private bool breakdown;
        private float timeToIdling;
        public bool IsIdling { get; private set; }
        public bool IsIdleModeActive { get; private set; }
        public Mode PowerMode { get { return currentMode; } }

        private VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController VPvehicle;
        private IExcavator excavator;
        private ITracks tracks;
        private VehiclePhysics.EnergyProvider energyProvider;

        private bool hasPowerModes;
        public HydraulicRPMControl(ExcavatorSettings _settings)
        {
            hasPowerModes = _settings.hasPowerModes;
        }
        public void SetMode(Mode newMode)
        {
            // Requests are ignored while the engine is off. The comparison uses the mode after
            // demotion, so asking for HIGH_POWER while the tracks move and already in POWER
            // triggers nothing.
            if (!Utils.IsEngineWorking(VPvehicle) || currentMode == GetInternalMode(newMode))
                return;
            currentMode = GetInternalMode(newMode);
            OnModeChanged();
        }
        public void SetAccelerator(float value)
        {
            if (value > acceleratorCap)
                value = acceleratorCap;
            VPvehicle.data.Set(Channel.Input, (int)VP.Accelerator, Utils.Float2ODBII(value));
        }
        public float GetAccelerator()
        {
            // Reads back the raw input channel that SetAccelerator writes and divides it by 10000.
            return VPvehicle.data.Get(Channel.Input, (int)VP.Accelerator) / 10000f;
        }
        public void SetBreakdownBehaviour(bool enable)
        {
            breakdown = enable;
            OnModeChanged();
        }

        public void CapAcceleratorToValue(float value)
        {
            acceleratorCap = value;
        }
        /// <summary>
        /// Meant to be called repeatedly. While the hydraulics are idle and idle mode is requested,
        /// unscaled time accumulates. Once it passes 3 seconds the vehicle enters idling (1400
        /// rpm). Any hydraulic activity, or idle mode switched off, resets the timer and leaves
        /// idling.
        /// </summary>
        public void UpdateIdlingMode(bool IdleMode)
        {
            if(IsIdleModeActive != IdleMode)
            {
                IsIdleModeActive = IdleMode;
            }
            if (!AreHydraulicsWorking() && IdleMode)
            {
                // Unscaled time keeps the countdown running even when the time scale is zero.
                timeToIdling += Time.unscaledDeltaTime;
            }
            else
            {
                timeToIdling = 0f;
                if (IsIdling)
                {
                    IsIdling = false;
                    OnModeChanged();
                }
            }
            if (timeToIdling > 3f && !IsIdling)
            {
                IsIdling = true;
                OnModeChanged();
            }
        }
        public void UpdateHydraulicsRpmFeedback()
        {
            // Feedback applies only to vehicles without power modes, or to HIGH_POWER, and never
            // during breakdown. In these cases working hydraulics drop idle to 1800, otherwise it
            // returns to 1900 or 1950 unless the vehicle is idling.
            if(breakdown || (hasPowerModes && currentMode != Mode.HIGH_POWER))
            {
                return;
            }
            if (AreHydraulicsWorking())
            {
                VPvehicle.fastIdleRpm = 1800;
            }
            else
            {
                if(!IsIdling)
                {
                    if(!hasPowerModes)
                        VPvehicle.fastIdleRpm = 1900;
                    else
                        VPvehicle.fastIdleRpm = 1950;
                }
            }
        }
        private bool AreHydraulicsWorking()
        {
            // True when more than 1% of max energy is delivered. For example, 5 of 1000 gives
            // 0.005, which counts as not working.
            return energyProvider.sensorDeliveredEnergy / energyProvider.maxEnergy > 0.01f;
        }

        private void OnModeChanged()
        {
            // Priority order is idling (1400), then breakdown (1600), then vehicles without power
            // modes (1900). The mode itself only applies after all three checks pass.
            if (IsIdling)
            {
                VPvehicle.fastIdleRpm = 1400;
                return;
            }
            if (breakdown)
            {
                VPvehicle.fastIdleRpm = 1600;
                return;
            }
            if (!hasPowerModes)
            {
                VPvehicle.fastIdleRpm = 1900;
                return;
            }
            switch (currentMode)
            {
                // Each mode registers this object as the rate key, so it replaces its own previous
                // rate on the excavator and tracks instead of stacking with it.
                case Mode.ECO:
                    VPvehicle.fastIdleRpm = 1600;
                    excavator.SetOverallSpeedRate(this, 0.7f);
                    tracks.SetSpeedRate(this, 0.7f);
                    break;
                case Mode.POWER:
                    VPvehicle.fastIdleRpm = 1800;
                    excavator.SetOverallSpeedRate(this, 0.9f);
                    tracks.SetSpeedRate(this, 0.9f);
                    break;
                case Mode.HIGH_POWER:
                    VPvehicle.fastIdleRpm = 1950;
                    excavator.SetOverallSpeedRate(this, 1f);
                    tracks.SetSpeedRate(this, 1f);
                    break;
            }
        }

        private Mode GetInternalMode(Mode modeFromInput)
        {
            // HIGH_POWER is demoted to POWER whenever either track input exceeds 0.5 in magnitude.
            if(modeFromInput == Mode.HIGH_POWER && tracks.AreTracksMoving())
            {
                return Mode.POWER;
            }
            return modeFromInput;
        }

        public void SetVehiclePhysics(VehiclePhysics.VehicleBase vehiclebase)
        {
            // The direct cast throws if the physics vehicle is not a hydraulic tracked controller.
            VPvehicle = (VehiclePhysics.Specialized.VPHydraulicTrackedVehicleController)vehiclebase;
            GetInternalObject();
        }

        public void SetVehicle(Vehicle vehicle)
        {
            excavator = vehicle.GetInteriorComponent<IExcavator>();
            tracks = vehicle.GetInteriorComponent<ITracks>();
        }
        public void GetInternalObject()
        {
            energyProvider = VPvehicle.GetInternalObject(typeof(VehiclePhysics.EnergyProvider)) as VehiclePhysics.EnergyProvider;
        }
    }
}
