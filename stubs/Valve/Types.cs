// Stand-in for the VR runtime's (OpenVR's) C# binding: the enums and vector and mask structs that the
// overlay and event structs in src/Valve/VR hold as fields (no member of them is read).
namespace Valve.VR
{
	public enum ETrackedDeviceProperty
	{
	}

	public enum ETrackingUniverseOrigin
	{
	}

	public enum EVROverlayIntersectionMaskPrimitiveType
	{
	}

	public struct HmdVector2_t
	{
	}

	public struct HmdVector3_t
	{
	}

	public struct IntersectionMaskRectangle_t
	{
	}

	public struct IntersectionMaskCircle_t
	{
	}
}
