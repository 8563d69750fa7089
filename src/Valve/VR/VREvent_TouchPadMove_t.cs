/*
 * Touchpad move payload; marshalling the bool as one byte keeps the five following floats at their
 * native offsets.
 */
using System.Runtime.InteropServices;

namespace Valve.VR
{
	public struct VREvent_TouchPadMove_t
	{
		[MarshalAs(UnmanagedType.I1)]
		public bool bFingerDown;

		public float flSecondsFingerDown;

		public float fValueXFirst;

		public float fValueYFirst;

		public float fValueXRaw;

		public float fValueYRaw;
	}
}
