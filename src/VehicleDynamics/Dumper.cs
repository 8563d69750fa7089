using UnityEngine;
using VehiclePhysics;
using VehiclePhysics.Specialized;

namespace VehicleDynamics
{
/// <summary>
/// Wrapper for the VPP's Dumper component.
/// </summary>
public class Dumper : IDumper
{
    /// <summary>
    /// Dump speeds scale with engine revs, and the dump only moves while the engine is working.
    /// </summary>
    private DumperControl dumperControl;
    private IEngine engine;
    private bool floatingDump = false; // A floating dump checks the slope ahead of the vehicle and may dump differently based on it
    private float initialDumpContractRate, initialDumpExtendRate;
    /// <summary>
    /// At maximum revs the dump moves 1.4 times its authored rate.
    /// </summary>
    private const float MaxRpmPowerBoostModifier = 1.4f;

    /// <summary>
    /// Creates a Dumper instance from the given vehicle
    /// </summary>
    public static Dumper CreateIfDumper(Vehicle vehicle)
    {
        var dumperControl = vehicle.VehicleBase.GetComponent<DumperControl>();
        if (dumperControl != null)
        {
            var engine = vehicle.GetInteriorComponent<IEngine>();
            return new Dumper(dumperControl, engine);
        }
        return null;
    }

    private Dumper(DumperControl dumperControl, IEngine engine)
    {
        this.engine = engine;
        this.dumperControl = dumperControl;
        // Authored rates are captured once so each scaling starts from them rather than
        // compounding.
        this.initialDumpExtendRate = dumperControl.extendRate;
        this.initialDumpContractRate = dumperControl.contractRate;
    }

    public void SetDumpInput(float input)
    {
        // Maps idle revs to 1 and maximum revs to 1.4; halfway between gives about 1.2.
        float enginePowerModifier = MathUtils.Scale(engine.Rpm(), engine.IdleRpm, engine.MaxRpm, 1f, MaxRpmPowerBoostModifier);
        dumperControl.contractRate = initialDumpContractRate * enginePowerModifier; // contract is the close dumper (lift it) action
        dumperControl.extendRate = initialDumpExtendRate * enginePowerModifier; // extend is the open dumper (droopin it) action
        // With the engine off, input is forced to 0 so the dump holds still.
        dumperControl.input = engine.IsWorking() ? input : 0;
    }

    public Quaternion DumpLocalRotation
    {
        get
        {
            return this.dumperControl.dumpBodyJoint.transform.localRotation;
        }
    }

    public float DumpPosition
    {
        get
        {
            return this.dumperControl.position;
        }
    }

    public bool FloatingDump
    {
        get
        {
            return this.floatingDump;
        }

        set
        {
            this.floatingDump = value;
        }
    }

    public bool FixedDump { get; set; } = false;
    public bool IsDumpGoingUp { get; set; } = false;
    public bool IsDumpGoingDown { get; set; } = false;
}
}
