using System.Collections;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Runs coroutines for code that has no behaviour of its own, or whose behaviour ends first.
    /// </summary>
    public interface ICoroutineService
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
