/*
 * Unity lifecycle callbacks surfaced as C# events for subscribers; the pause and focus events
 * carry a bool, and TenSecondsTic is a separate parameterless event.
 */
using System;

namespace app {
    public interface IUnityApplicationDelegate {
        event Action OnAwake;
        event Action OnStart;
        event Action OnUpdate;
        event Action OnOnDestroy;
        event Action OnOnApplicationQuit;
        event Action<bool> OnOnApplicationPause;
        event Action<bool> OnOnApplicationFocus;
        event Action TenSecondsTic;
    }
}
