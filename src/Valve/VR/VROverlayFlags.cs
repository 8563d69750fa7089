/*
 * Overlay flags as sequential indices None=0 to VisibleInDashboard=15, not bit values, so
 * Curved|RGSS4X gives 3, which is NoDashboardTab.
 */
namespace Valve.VR
{
	public enum VROverlayFlags
	{
		None,
		Curved,
		RGSS4X,
		NoDashboardTab,
		AcceptsGamepadEvents,
		ShowGamepadFocus,
		SendVRScrollEvents,
		SendVRTouchpadEvents,
		ShowTouchPadScrollWheel,
		TransferOwnershipToInternalProcess,
		SideBySide_Parallel,
		SideBySide_Crossed,
		Panorama,
		StereoPanorama,
		SortWithNonSceneOverlays,
		VisibleInDashboard
	}
}
