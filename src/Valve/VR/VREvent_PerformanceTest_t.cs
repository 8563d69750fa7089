/*
 * Event payload carrying a single fidelity level number for a performance test.
 */
namespace Valve.VR
{
	public struct VREvent_PerformanceTest_t
	{
		public uint m_nFidelityLevel;
	}
}
