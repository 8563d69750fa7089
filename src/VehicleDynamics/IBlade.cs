/*
 * Read-only blade state: turn input, position and speed, working range and area, snow removal rate
 * and running total, throw distance, and local Bounds.
 */
using UnityEngine;
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IBlade
    {
        float TurnInput { get; }

        float TurnPercentage { get; }

        float TurnSpeed { get; }

        float Turn { get; }

        float TurnFromMinimum { get; }

        float Range { get; }

        float AffectedArea { get; }

        float AffectedHeight { get; }

        float RemovingRate { get; }

        float SnowRemovedAccumulated { get; }

        float ThrowingDistance { get; }

        Bounds LocalBounds { get; }
    }
}
