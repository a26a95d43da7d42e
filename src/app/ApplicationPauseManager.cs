/*
 * Counts nested pause requests, so the game pauses on the first request and resumes only when
 * every request has been released. Application pause events from the Unity delegate feed the same
 * counter. Each real state change sets the paused flags on the game and kitchen singletons and
 * raises GamePaused.
 */
using System;
using UnityEngine;
using Zenject;

namespace app
{
    public class ApplicationPauseManager : IApplicationPauseManager
    {
        public event Action<bool> GamePaused;

        private IUnityApplicationDelegate _applicationDelegate;

        private int pauseCounter = 0;
        [Inject]
        public void Init(IUnityApplicationDelegate applicationDelegate)
        {
            _applicationDelegate = applicationDelegate;
            _applicationDelegate.OnOnApplicationPause += ApplicationDelegatePauseHandler;
        }

        private void ApplicationDelegatePauseHandler(bool pause)
        {
            if (pause)
            {
                PauseGame();
                return;
            }
            UnpauseGame();
        }

        /// <summary>
        /// Example: PauseGame, PauseGame, UnpauseGame leaves the counter at 1 and the game paused;
        /// a second UnpauseGame reaches 0 and resumes.
        /// </summary>
        public void PauseGame()
        {
            Debug.Log("PauseGame + " + pauseCounter);
            if (pauseCounter == 0) {
                SetGamePause(true);
            }

            pauseCounter++;
        }

        public void UnpauseGame()
        {
            Debug.Log("UnpauseGame + " + pauseCounter);
            // Extra unpause calls at zero are ignored, so the counter never goes negative.
            if (pauseCounter == 0) {
                return;
            }

            pauseCounter--;

            if (pauseCounter == 0) {
                SetGamePause(false);
            }
        }

        private void SetGamePause(bool pause)
        {
            if (Game.instance != null)
            {
                Game.instance.paused = pause;
            }
            if (kitchenLib.TKitchen.instance != null)
            {
                kitchenLib.TKitchen.instance.paused = pause;
            }
            OnGamePaused(pause);
        }

        private void OnGamePaused(bool state)
        {
            if (GamePaused != null)
            {
                GamePaused(state);
            }
        }
    }


}
