using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Runs the coroutines on a behaviour of the services' game object.
    /// </summary>
    public class CoroutineService : MonoBehaviour, ICoroutineService
    {
    }
}
