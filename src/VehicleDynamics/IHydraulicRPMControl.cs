/*
 * Hydraulic rpm control as a vehicle component: a power mode, an accelerator value that can be
 * capped, an idling flag and a switch for breakdown behaviour.
 */
namespace VehicleDynamics
{
    /// <summary>
    /// The host calls UpdateIdlingMode and UpdateHydraulicsRpmFeedback every frame.
    /// </summary>
    public interface IHydraulicRPMControl : IComponent
    {
        HydraulicRPMControl.Mode PowerMode { get; }

        bool IsIdling { get; }

        void SetMode(HydraulicRPMControl.Mode newMode);

        void SetAccelerator(float value);

        float GetAccelerator();

        void SetBreakdownBehaviour(bool enable);

        void CapAcceleratorToValue(float value);

        void UpdateIdlingMode(bool IdleMode);

        void UpdateHydraulicsRpmFeedback();
    }
}
