/*
 * Takes one input value and reports the force that results from it.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public interface IManeuver
    {
        float Input { get; }

        Vector3 ResultForce { get; }

        void SetInput(float input);
    }
}
