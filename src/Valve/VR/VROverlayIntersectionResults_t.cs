/*
 * Ray hit output: point, surface normal, texture UVs and distance along the ray.
 */
namespace Valve.VR
{
	public struct VROverlayIntersectionResults_t
	{
		public HmdVector3_t vPoint;

		public HmdVector3_t vNormal;

		public HmdVector2_t vUVs;

		public float fDistance;
	}
}
