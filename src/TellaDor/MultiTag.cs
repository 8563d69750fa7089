using UnityEngine;

namespace TellaDor
{
    /// <summary>
    /// Marks a scene object with tags of its own; required beside a deformable terrain's
    /// wrapper; nothing reads it.
    /// </summary>
    public class MultiTag : MonoBehaviour
    {
    }
}
