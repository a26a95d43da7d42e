using System;
using UnityEngine;
using UnityEngine.UI;

namespace tutorialLib
{
    /// <summary>
    /// The tutorial overlay's view (prefab "tutorial/Tutorial"). The mask covers the screen except
    /// the hole; while maskRaycast is true it stops clicks outside the hole. A tap on the mask runs
    /// the multiple-button handler; the button runs the step's handler.
    /// </summary>
    public class TutorialView : MonoBehaviour
    {
        public Image mask;
        public RectTransform hole;
        public RectTransform arrow;
        public RectTransform chief;
        public Text text;
        public Button button;
        public Text buttonText;
        public GameObject soundPanel;
        public GameObject inputBlocker;

        [NonSerialized]
        public TutorialClickTypes clickType;
        [NonSerialized]
        public bool circleHole;
        [NonSerialized]
        public Action multipleHandler;

        private Action _buttonHandler;

        public bool maskRaycast
        {
            get { return mask.raycastTarget; }
            set { mask.raycastTarget = value; }
        }

        private void Awake()
        {
            button.onClick.AddListener(onButton);
            mask.gameObject.AddComponent<Button>().onClick.AddListener(onMask);
            inputBlocker.SetActive(false);
        }

        public void setMask(TutorialClickTypes type, Vector2? position, Vector2 size, bool circle)
        {
            clickType = type;
            circleHole = circle;
            hole.gameObject.SetActive(position.HasValue);
            if (position.HasValue)
            {
                hole.position = position.Value;
                hole.sizeDelta = size;
            }
        }

        /// <summary>The arrow points at the hole from the named side; empty hides it.</summary>
        public void setArrow(string side)
        {
            arrow.gameObject.SetActive(!string.IsNullOrEmpty(side));
            arrow.name = side;
            arrow.position = hole.position;
        }

        public void setText(string message, Vector2 chiefShift)
        {
            text.text = message;
            chief.anchoredPosition = chiefShift;
        }

        public void setButton(Action handler, string label)
        {
            _buttonHandler = handler;
            button.gameObject.SetActive(handler != null);
            if (label != null)
                buttonText.text = label;
        }

        private void onButton()
        {
            if (_buttonHandler != null)
                _buttonHandler();
        }

        private void onMask()
        {
            if (multipleHandler != null)
                multipleHandler();
        }
    }
}
