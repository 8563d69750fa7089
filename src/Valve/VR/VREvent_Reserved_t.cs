/*
 * Event payload of two reserved 64-bit fields with no meaning given here.
 */
namespace Valve.VR
{
	public struct VREvent_Reserved_t
	{
		public ulong reserved0;

		public ulong reserved1;
	}
}
