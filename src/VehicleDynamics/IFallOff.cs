/*
 * Fall-off contract with a state flag, OnFallOff and OnGetUp events, and a method to trigger each.
 */
using System;

namespace VehicleDynamics
{
    public interface IFallOff
    {
        bool IsFallOff { get; }

        event Action OnFallOff;

        event Action OnGetUp;

        void FallOff();

        void GetUp();
    }
}
