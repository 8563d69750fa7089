/*
 * Ray query input: source point, direction, and the tracking origin both are given in.
 */
namespace Valve.VR
{
	public struct VROverlayIntersectionParams_t
	{
		public HmdVector3_t vSource;

		public HmdVector3_t vDirection;

		public ETrackingUniverseOrigin eOrigin;
	}
}
