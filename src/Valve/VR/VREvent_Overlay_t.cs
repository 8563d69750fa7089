/*
 * Event payload identifying one overlay by its 64-bit handle.
 */
namespace Valve.VR
{
	public struct VREvent_Overlay_t
	{
		public ulong overlayHandle;
	}
}
