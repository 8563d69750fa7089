/*
 * Cargo load contract: fixed Tare and Payload, current load and whole weight, fill queries, where
 * the load sits on three axes, and a viscosity mode. Loads change through a percentage, either set
 * or increased by a delta, or through SetLoad. SetLoad takes lateral, vertical and longitudinal
 * positions in that order, the reverse of how the position properties are declared. OnLoadChanged
 * and IsLoadChanging report changes, and Reconfigure takes a whole Settings value.
 */
using System;
using VehiclePhysics;
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface ICargo
    {
        Cargo.Type Type { get; }

        float Tare { get; }

        float Payload { get; }

        bool IsFull();

        bool IsEmpty();

        float LoadWeight { get; }

        float WholeWeight { get; }

        float FillLevel();

        float AverageLoadPercent();

        bool IsLoadChanging { get; }

        event Action OnLoadChanged;

        Cargo.LoadPosition LongitudinalPosition { get; }

        Cargo.LoadPosition VerticalPosition { get; }

        Cargo.LoadPosition LateralPosition { get; }

        Cargo.ViscosityMode Viscosity { get; }

        void SetLoad(float percentage, Cargo.LoadPosition lateral, Cargo.LoadPosition vertical, Cargo.LoadPosition longitudinal);

        void SetLoadPercentage(float percentage);

        void IncreaseLoadPercentage(float delta);

        void SetLongitudinalPosition(Cargo.LoadPosition newPos);

        void SetVerticalPosition(Cargo.LoadPosition newPos);

        void SetLateralPosition(Cargo.LoadPosition newPos);

        void SetViscosity(Cargo.ViscosityMode viscosity);

        void Reconfigure(Cargo.Settings s);
    }
}
