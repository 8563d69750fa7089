using UnityEngine;

namespace TellaDor
{
    /// <summary>
    /// Marks a scene object with tags of its own; required beside the objects that the flow looks up.
    /// </summary>
    public class MultiTag : MonoBehaviour
    {
    }
}
