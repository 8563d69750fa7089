using VehiclePhysics;

namespace VehicleDynamics
{
/// <summary>
/// Handles all ignition failure behaviours
/// </summary>
public class ExcavatorIgnitionFailure : IExcavatorIgnitionFailure, IVehicleReliant
{
    // Causes of failure
    public enum Cause
    {
        UnlockedHydraulics,
        EnabledAutoIdle,
        EnabledAccelerator
    }

    IIgnitionController ignitionController;
    ITracks tracks;
    IExcavator excavator;
    IHydraulicRPMControl RPMControl;
    IEngine engine;
    bool unlockedHydraulicsFailure;
    ExcavatorSettings.IgnitionLockType vehicleLockType;
    float accelerationCap = 1;

    public ExcavatorIgnitionFailure(IExcavator _excavator, ExcavatorSettings _settings)
    {
        excavator = _excavator;
        vehicleLockType = _settings.ignitionLockType;
    }

    public void SetVehicle(Vehicle vehicle)
    {
        ignitionController = vehicle.GetInteriorComponent<IIgnitionController>();
        tracks = vehicle.GetInteriorComponent<ITracks>();
        RPMControl = vehicle.GetInteriorComponent<IHydraulicRPMControl>();
        engine = vehicle.GetInteriorComponent<IEngine>();
    }

    /// <summary>
    /// Sets an ignition failure as true or false
    /// </summary>
    /// <param name="cause">Cause that triggers the failure</param>
    /// <param name="enable">Enables or disables failure</param>
    /// <param name="accelValue">If the failure is <see cref="Cause.EnabledAccelerator"/> this value should supply the max acceleration value</param>
    public void SetIgnitionFailure(Cause cause, bool enable, float accelValue = 0f)
    {
        // A failure arises only at a start; once running it can still be cleared.
        if (enable && engine.IsWorking())
        {
            return;
        }

        switch (cause)
        {
            case Cause.EnabledAccelerator:
                // The accelerator cap is remembered so turning auto idle off restores it instead
                // of full throttle.
                accelerationCap = enable ? accelValue : 1;
                RPMControl.CapAcceleratorToValue(accelerationCap);
                break;

            case Cause.EnabledAutoIdle:
                // Auto idle caps the accelerator at 0 while on.
                RPMControl.CapAcceleratorToValue(enable ? 0 : accelerationCap);
                return;

            case Cause.UnlockedHydraulics:
                // Uses a boolean to prevent spamming blockers
                if (unlockedHydraulicsFailure != enable)
                {
                    unlockedHydraulicsFailure = enable;
                    // Depending on the lock type, either tracks and excavator are blocked or the
                    // ignition itself is; this object is the blocker, so it alone can clear it.
                    if (vehicleLockType == ExcavatorSettings.IgnitionLockType.LockHydraulics)
                    {
                        tracks.SetBlocked(this, enable);
                        excavator.SetBlocked(this, enable);
                    }
                    else if (vehicleLockType == ExcavatorSettings.IgnitionLockType.NoIgnition)
                    {
                        ignitionController.SetBlocked(this, enable);
                    }
                }
                return;

        }
    }
}
}
