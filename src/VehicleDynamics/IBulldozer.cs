/*
 * Bulldozer contract for contra-rotation and the idle-control and decelerator inputs, each
 * readable after being set.
 */
namespace VehicleDynamics
{
    public interface IBulldozer
    {
        bool IsContraRotating { get; set; }

        void SetIdleControlInput(float input);

        void SetDeceleratorInput(float input);

        float IdleControlInput { get; }

        float DeceleratorControlInput { get; }
    }
}
