/*
 * Holds one drying flag that SetDryer writes and GrillsAreDrying reads; SetVehiclePhysics does
 * nothing.
 */
using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics
{
public class GrillDryControl : MonoBehaviour, IGrillDryControl
{
	bool _isDrying;

	public bool GrillsAreDrying()
	{
		return _isDrying;
	}

	public void SetDryer(bool dryerEnabled)
	{
		_isDrying = dryerEnabled;
	}

	public void SetVehiclePhysics(VehicleBase vehiclebase) { }
}
}
