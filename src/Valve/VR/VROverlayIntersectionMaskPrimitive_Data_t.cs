/*
 * Union of rectangle and circle mask shapes that both start at offset 0, so writing one overwrites
 * the other's bytes.
 */
using System.Runtime.InteropServices;

namespace Valve.VR
{
	[StructLayout(LayoutKind.Explicit)]
	public struct VROverlayIntersectionMaskPrimitive_Data_t
	{
		[FieldOffset(0)]
		public IntersectionMaskRectangle_t m_Rectangle;

		[FieldOffset(0)]
		public IntersectionMaskCircle_t m_Circle;
	}
}
