/*
 * Adds loader options: track-blocked bucket opening and level-cylinder auto-leveling.
 */
using UnityEngine;

namespace VehicleDynamics
{
public class ExcavatorLoaderSettings : ExcavatorSettings
{
    public bool areTracksBlockingBucketOpening = false;
    public bool usesLevelCylinder = false;
}
}
