/*
 * Scroll event payload: float deltas on both axes plus a repeat count.
 */
namespace Valve.VR
{
	public struct VREvent_Scroll_t
	{
		public float xdelta;

		public float ydelta;

		public uint repeatCount;
	}
}
