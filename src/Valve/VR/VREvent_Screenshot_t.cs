/*
 * Screenshot event payload pairing a screenshot handle with its type number.
 */
namespace Valve.VR
{
	public struct VREvent_Screenshot_t
	{
		public uint handle;

		public uint type;
	}
}
