using System;
using Engine;
using UnityEngine;
using Zenject;

namespace tutorialLib
{
    /// <summary>
    /// The tutorial overlay: a mask over the screen with a hole on the step's target, the chief with
    /// the step's text, an optional button, the sound panel and an input blocker. Its view is the
    /// prefab "tutorial/Tutorial", created under the UI root by initialization.
    /// </summary>
    public class Tutorial
    {
        private const string VIEW_PATH = "tutorial/Tutorial";

        [Inject]
        private readonly IResourceManager _resourceManager;

        public TutorialView tutorialView { get; private set; }

        /// <summary>Safe to call more than once: only the first call creates the view.</summary>
        public void initialization(Transform parent)
        {
            if (tutorialView != null)
                return;

            tutorialView = _resourceManager.createInstanceAndGetComponent<TutorialView>(VIEW_PATH);
            tutorialView.transform.SetParent(parent, false);
            tutorialView.gameObject.SetActive(false);
        }

        /// <summary>Shows or hides the overlay; false before initialization.</summary>
        public bool Visible
        {
            get { return tutorialView != null && tutorialView.gameObject.activeSelf; }
            set
            {
                if (tutorialView != null)
                    tutorialView.gameObject.SetActive(value);
            }
        }

        public void showSoundPanel(bool show)
        {
            if (tutorialView != null)
                tutorialView.soundPanel.SetActive(show);
        }

        /// <summary>
        /// Lays out the overlay for one step. Without pos the mask has no hole. The hole sits at
        /// pos + addPos: a circle of holeRadius, or a holeW x holeH rectangle (a square of the
        /// radius when both are 0). onButton, when given, is run by the step's button.
        /// </summary>
        public void createMask(TutorialClickTypes clickType, int holeRadius, Vector2? pos, string arrowPosition, string text,
            Vector2 chiefShift, Action onButton, string buttonText, int holeW, int holeH, bool circle, Vector2 addPos)
        {
            tutorialView.setMask(clickType, pos.HasValue ? pos.Value + addPos : (Vector2?)null,
                circle || (holeW == 0 && holeH == 0) ? new Vector2(holeRadius * 2, holeRadius * 2) : new Vector2(holeW, holeH), circle);
            tutorialView.setArrow(pos.HasValue ? arrowPosition : string.Empty);
            tutorialView.setText(text, chiefShift);
            tutorialView.setButton(onButton, buttonText);
        }

        /// <summary>A tap anywhere on the overlay runs handler; null removes it.</summary>
        public void SetMultipleButton(Action handler)
        {
            tutorialView.multipleHandler = handler;
        }

        /// <summary>Blocks every input (above the overlay) while true.</summary>
        public void blockUserInput(bool block)
        {
            if (tutorialView != null)
                tutorialView.inputBlocker.SetActive(block);
        }
    }
}
