/*
 * Pause service contract: pause and unpause calls, plus a GamePaused event carrying a bool.
 */
using System;

namespace app {
    public interface IApplicationPauseManager {
        event Action<bool> GamePaused;
        void PauseGame();
        void UnpauseGame();
    }
}
