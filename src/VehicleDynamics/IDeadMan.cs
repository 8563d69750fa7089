/*
 * Dead-man contract holding a single readable and writable IsDead flag.
 */
namespace VehicleDynamics
{
    public interface IDeadMan
    {
        bool IsDead { get; set; }
    }
}
