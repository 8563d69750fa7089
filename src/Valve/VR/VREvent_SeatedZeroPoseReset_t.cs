/*
 * Event payload with one flag, marshalled as a single byte, saying whether the system menu caused
 * the reset.
 */
using System.Runtime.InteropServices;

namespace Valve.VR
{
	public struct VREvent_SeatedZeroPoseReset_t
	{
		[MarshalAs(UnmanagedType.I1)]
		public bool bResetBySystemMenu;
	}
}
