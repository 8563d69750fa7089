/*
 * Overlay input method where None is 0 and Mouse is 1.
 */
namespace Valve.VR
{
	public enum VROverlayInputMethod
	{
		None,
		Mouse
	}
}
