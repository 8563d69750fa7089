/*
 * Event payload carrying the interpupillary distance in meters as a single float.
 */
namespace Valve.VR
{
	public struct VREvent_Ipd_t
	{
		public float ipdMeters;
	}
}
