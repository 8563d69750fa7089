/*
 * Event record: type, source device index, age in seconds, and a payload read according to
 * eventType.
 */
namespace Valve.VR
{
	public struct VREvent_t
	{
		public uint eventType;

		public uint trackedDeviceIndex;

		public float eventAgeSeconds;

		public VREvent_Data_t data;
	}
}
