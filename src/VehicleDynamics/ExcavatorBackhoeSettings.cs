/*
 * Adds no fields, so backhoe settings are the base excavator settings.
 */
using UnityEngine;

namespace VehicleDynamics
{
public class ExcavatorBackhoeSettings : ExcavatorSettings
{
}
}
