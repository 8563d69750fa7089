/*
 * Dump body contract: position, a control input, and floating, fixed, raising and lowering flags.
 */
namespace VehicleDynamics
{
    public interface IDumper
    {
        float DumpPosition { get; }

        void SetDumpInput(float input);

        bool FloatingDump { get; set; }

        bool FixedDump { get; set; }

        bool IsDumpGoingUp { get; set; }

        bool IsDumpGoingDown { get; set; }
    }
}
