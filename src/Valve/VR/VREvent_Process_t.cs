/*
 * Process event payload with new and old pid, then a bool marshalled as one byte to keep native
 * layout.
 */
using System.Runtime.InteropServices;

namespace Valve.VR
{
	public struct VREvent_Process_t
	{
		public uint pid;

		public uint oldPid;

		[MarshalAs(UnmanagedType.I1)]
		public bool bForced;
	}
}
