/*
 * Property event payload: a 64-bit container handle and the ETrackedDeviceProperty concerned.
 */
namespace Valve.VR
{
	public struct VREvent_Property_t
	{
		public ulong container;

		public ETrackedDeviceProperty prop;
	}
}
