using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// The snow chains of a pickup; its presence on the vehicle marks a pickup.
    /// </summary>
    public class Chains : MonoBehaviour
    {
    }
}
