/*
 * Message overlay responses numbered 0 to 6 by declaration order, ButtonPress_0 through
 * ApplicationQuit.
 */
namespace Valve.VR
{
	public enum VRMessageOverlayResponse
	{
		ButtonPress_0,
		ButtonPress_1,
		ButtonPress_2,
		ButtonPress_3,
		CouldntFindSystemOverlay,
		CouldntFindOrCreateClientOverlay,
		ApplicationQuit
	}
}
