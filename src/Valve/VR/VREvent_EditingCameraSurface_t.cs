/*
 * Event payload naming an overlay by its 64-bit handle, plus a visual-mode number.
 */
namespace Valve.VR
{
	public struct VREvent_EditingCameraSurface_t
	{
		public ulong overlayHandle;

		public uint nVisualMode;
	}
}
