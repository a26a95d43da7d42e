/*
 * Turns Unity's lifecycle messages on this component into C# events, so plain classes can react to
 * awake, start, update, pause, focus, destroy and quit without being components. Once Start has
 * run, a repeating tick also fires every ten seconds.
 */
using System;
using UnityEngine;

namespace app
{
    /// <summary>
    /// Raises Unity's messages to the application as events, and a tick every ten seconds.
    /// </summary>
    public class UnityApplicationDelegate : MonoBehaviour, IUnityApplicationDelegate
    {
        private const float TEN_SECONDS = 10f;

        public event Action OnAwake;
        public event Action OnStart;
        public event Action OnUpdate;
        public event Action OnOnDestroy;
        public event Action OnOnApplicationQuit;
        public event Action<bool> OnOnApplicationPause;
        public event Action<bool> OnOnApplicationFocus;
        public event Action TenSecondsTic;

        /// <summary>
        /// Awake runs once per object, so a handler added after this object has woken never gets
        /// OnAwake.
        /// </summary>
        private void Awake()
        {
            OnAwake?.Invoke();
        }

        private void Start()
        {
            OnStart?.Invoke();
            // InvokeRepeating finds tenSecondsTic by its name as a string, so the two names must
            // match. The first tick comes ten seconds after Start.
            InvokeRepeating("tenSecondsTic", TEN_SECONDS, TEN_SECONDS);
        }

        private void Update()
        {
            OnUpdate?.Invoke();
        }

        private void OnDestroy()
        {
            OnOnDestroy?.Invoke();
        }

        private void OnApplicationQuit()
        {
            OnOnApplicationQuit?.Invoke();
        }

        private void OnApplicationPause(bool pause)
        {
            OnOnApplicationPause?.Invoke(pause);
        }

        private void OnApplicationFocus(bool focus)
        {
            OnOnApplicationFocus?.Invoke(focus);
        }

        private void tenSecondsTic()
        {
            TenSecondsTic?.Invoke();
        }
    }
}
