/*
 * Event payload holding a single status state number.
 */
namespace Valve.VR
{
	public struct VREvent_Status_t
	{
		public uint statusState;
	}
}
