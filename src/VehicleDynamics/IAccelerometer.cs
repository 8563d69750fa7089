/*
 * Accelerometer contract exposing collision acceleration magnitude and average, plus an event
 * raised with a float on high acceleration.
 */
using System;
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IAccelerometer : IComponent
    {
        float CollisionAccelerationMagnitude { get; }

        float CollisionAccelerationAverage { get; }

        event Action<float> OnHighAcceleration;
    }
}
