/*
 * Texture region given as minimum and maximum u and v coordinates.
 */
namespace Valve.VR
{
	public struct VRTextureBounds_t
	{
		public float uMin;

		public float vMin;

		public float uMax;

		public float vMax;
	}
}
