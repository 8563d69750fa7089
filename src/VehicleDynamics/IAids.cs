/*
 * Driver-aid contract for ABS, ESP, ASR and differential lock. ABS, ESP and ASR each have three
 * readable states, Active, Enabled and Engaged. Active and Enabled have their own setters, while
 * Engaged has none. Each Toggle method returns a bool, and the differential lock has only an
 * active state.
 */
using VehicleDynamics;

namespace VehicleDynamics
{
    public interface IAids
    {
        bool IsAbsActive { get; }

        bool IsAbsEnabled { get; }

        bool IsAbsEngaged { get; }

        bool IsDifferentialLockActive { get; }

        bool IsEspActive { get; }

        bool IsEspEnabled { get; }

        bool IsEspEngaged { get; }

        bool IsAsrActive { get; }

        bool IsAsrEnabled { get; }

        bool IsAsrEngaged { get; }

        void SetAbsActive(bool active);

        void SetAbsEnabled(bool enabled);

        bool ToggleAbs();

        void SetDifferentialLockActive(bool active);

        bool ToggleDifferentialLock();

        void SetEspActive(bool active);

        void SetEspEnabled(bool enabled);

        bool ToggleEsp();

        void SetAsrActive(bool active);

        void SetAsrEnabled(bool enabled);

        bool ToggleAsr();
    }
}
