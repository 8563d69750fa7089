/*
 * Event payload holding a message overlay response as a uint, comparable to
 * VRMessageOverlayResponse values by cast.
 */
namespace Valve.VR
{
	public struct VREvent_MessageOverlay_t
	{
		public uint unVRMessageOverlayResponse;
	}
}
