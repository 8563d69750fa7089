/*
 * Sets, and reports, whether the kickstand is mounted.
 */
namespace VehicleDynamics
{
    public interface IKickstand
    {
        bool IsMounted { get; }

        void Mount(bool isMounted);
    }
}
