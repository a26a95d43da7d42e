using System.Collections;
using UnityEngine;

namespace Engine
{
    /// <summary>
    ///     Runs coroutines for classes that are not MonoBehaviours.
    /// </summary>
    public interface ICoroutineHost
    {
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
        void StopAllCoroutines();
    }

    /// <summary>
    ///     Component that lends its MonoBehaviour coroutines; it lives on the project context object,
    ///     so its coroutines survive scene loads.
    /// </summary>
    public class CoroutineHost : MonoBehaviour, ICoroutineHost
    {
    }
}
