/*
 * Overlay transform kinds, numbered 0 to 3 in declaration order.
 */
namespace Valve.VR
{
	public enum VROverlayTransformType
	{
		VROverlayTransform_Absolute,
		VROverlayTransform_TrackedDeviceRelative,
		VROverlayTransform_SystemOverlay,
		VROverlayTransform_TrackedComponent
	}
}
