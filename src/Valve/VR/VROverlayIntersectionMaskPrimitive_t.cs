/*
 * Intersection mask primitive: a type tag beside the union that tells which shape in m_Primitive
 * applies.
 */
namespace Valve.VR
{
	public struct VROverlayIntersectionMaskPrimitive_t
	{
		public EVROverlayIntersectionMaskPrimitiveType m_nPrimitiveType;

		public VROverlayIntersectionMaskPrimitive_Data_t m_Primitive;
	}
}
