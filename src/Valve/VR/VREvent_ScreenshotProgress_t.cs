/*
 * Event payload reporting screenshot progress as one float.
 */
namespace Valve.VR
{
	public struct VREvent_ScreenshotProgress_t
	{
		public float progress;
	}
}
