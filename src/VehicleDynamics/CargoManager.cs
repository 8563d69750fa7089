using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// The cargo a machine carries (its game object is the load); a CargoAnchorSwitcher makes it
    /// follow an anchor or lets it go.
    /// </summary>
    public class CargoManager : MonoBehaviour
    {
    }
}
