using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// A place on the machine that can hold the cargo (e.g. the front loader or the backhoe).
    /// </summary>
    public class CargoAnchorSwitcher : MonoBehaviour
    {
        /// <summary>
        /// The cargo follows this anchor from now on, keeping its place in the world at the switch.
        /// </summary>
        public void Anchor(CargoManager cargoManager)
        {
            cargoManager.transform.SetParent(transform, true);
        }

        /// <summary>
        /// Lets the cargo go if this anchor holds it; it stays where it is and follows nothing.
        /// </summary>
        public void Release(CargoManager cargoManager)
        {
            if (cargoManager.transform.parent == transform)
            {
                cargoManager.transform.SetParent(null, true);
            }
        }
    }
}
