/*
 * Keyboard event payload: eight input bytes laid out one after another, then a 64-bit user value.
 */
namespace Valve.VR
{
	public struct VREvent_Keyboard_t
	{
		public byte cNewInput0;

		public byte cNewInput1;

		public byte cNewInput2;

		public byte cNewInput3;

		public byte cNewInput4;

		public byte cNewInput5;

		public byte cNewInput6;

		public byte cNewInput7;

		public ulong uUserValue;
	}
}
