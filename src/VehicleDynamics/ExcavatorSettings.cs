using UnityEngine;

namespace VehicleDynamics
{
/// <summary>
/// Shared excavator options; the ignition lock type selects what an ignition failure blocks.
/// </summary>
public class ExcavatorSettings : ScriptableObject
{
    public enum IgnitionLockType
    {
        NoIgnition, // Ignition is locked through IIgnitionController
        LockHydraulics  // Locks the Excavator's components
    }

    public bool isAguilonModeAlwaysActive = false;
    public bool hasPowerModes = false;
    public bool hasPriorityModes = false;
    public IgnitionLockType ignitionLockType = IgnitionLockType.LockHydraulics;
}
}
