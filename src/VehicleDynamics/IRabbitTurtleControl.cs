/*
 * A vehicle component that switches between RabbitTurtleControl modes and reports the current one.
 */
namespace VehicleDynamics
{
    public interface IRabbitTurtleControl : IComponent
    {
        RabbitTurtleControl.Mode CurrentMode { get; }

        void SetMode(RabbitTurtleControl.Mode newMode);
    }
}
