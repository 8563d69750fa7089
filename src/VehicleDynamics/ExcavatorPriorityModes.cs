/*
 * Adjusts the excavator's swing speed rate by the chosen priority mode. N1 passes |boom| to
 * MathUtils.Scale with bounds 1 and 0.8, N2 fixes the rate at 1, and N3 passes |arm| with bounds 1
 * and 1.2. SetVehicle must run first because it supplies the excavator.
 */
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics
{
/// <summary>
/// Sets swing rate priority value based on the boom and arm inputs.
/// </summary>
public class ExcavatorPriorityModes : IExcavatorPriorityModes, IVehicleReliant
{
    public enum Mode
    {
        N1,
        N2,
        N3
    }

    public Mode PriorityMode { get; private set; }

    IExcavator excavator;

    public void SetPriorityMode(Mode mode, float swing, float boom, float arm)
    {
        // The mode is stored before it is applied, so PriorityMode reflects the last request even
        // for values outside the three cases.
        this.PriorityMode = mode;
        switch (mode)
        {
            case Mode.N1:
                excavator.SetSwingSpeedRate(MathUtils.Scale(Mathf.Abs(boom), 0, 1, 1, 0.8f));
                break;

            case Mode.N2:
                excavator.SetSwingSpeedRate(1);
                break;

            case Mode.N3:
                excavator.SetSwingSpeedRate(MathUtils.Scale(Mathf.Abs(arm), 0, 1, 1, 1.2f));
                break;
        }
    }

    public void SetVehicle(Vehicle vehicle)
    {
        this.excavator = vehicle.GetInteriorComponent<IExcavator>();
    }
}
}
