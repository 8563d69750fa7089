using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// A place on the machine that can hold the cargo (e.g. the front loader or the backhoe).
    /// </summary>
    public class CargoAnchorSwitcher : MonoBehaviour
    {
        /// <summary>
        /// The cargo goes to this anchor and follows it from now on.
        /// </summary>
        public void Anchor(CargoManager cargoManager)
        {
            cargoManager.transform.SetParent(transform, true);
            cargoManager.transform.SetPositionAndRotation(transform.position, transform.rotation);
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
