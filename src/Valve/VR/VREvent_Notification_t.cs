/*
 * Notification event payload pairing a 64-bit user value with a notification id.
 */
namespace Valve.VR
{
	public struct VREvent_Notification_t
	{
		public ulong ulUserValue;

		public uint notificationId;
	}
}
