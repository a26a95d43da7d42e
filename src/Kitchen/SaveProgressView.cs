namespace Kitchen
{
    using UnityEngine;
    using UnityEngine.UI;
    using Engine;
    using Zenject;

    /// <summary>
    /// Unity view for the save-progress window. It fills the reward panel from the data the
    /// presenter passes in and forwards button presses.
    /// </summary>
    public class SaveProgressView : MonoBehaviour, IWindowView
    {
        [Inject] private ILog _log;

        [SerializeField] private GameObject _rewardGameObject;
        [SerializeField] private Image _rewardIcon;
        [SerializeField] private Text _rewardCount;
        [SerializeField] private Text _connectBtnText;
        public GameObject DescText_GO;
        public GameObject DescTextAfterFirstFB_GO;

        private ISaveProgressPresenter _presenter;
        public SaveProgressView() { }
        public GameObject getGameObject() { return gameObject; }

        public void init(IWindowPresenter presenter) {
            _presenter = (ISaveProgressPresenter)presenter;
        }

        /// <summary>
        /// Visibility follows the user's isFbRewardCanBeReceived flag, not data.isRewardReceived.
        /// When set, the icon and count are filled, for example count 5 shows "x5", and the button
        /// text is left-aligned beside the reward. Otherwise the text is centered. Each description
        /// object is shown only in its own case.
        /// </summary>
        public void initWindow(SavePanelData data)
        {
            var isRewardReceived = app.Game.instance.user.isFbRewardCanBeReceived;

            if (isRewardReceived)
            {
                _rewardIcon.sprite = data.rewardSprite;
                _rewardCount.text = "x" + data.rewardCount;
				_connectBtnText.alignment = TextAnchor.MiddleLeft;
            }
            else
            {
				_connectBtnText.alignment = TextAnchor.MiddleCenter;
            }

            _rewardGameObject.SetActive(isRewardReceived);
            DescText_GO.SetActive(isRewardReceived);
            DescTextAfterFirstFB_GO.SetActive(!isRewardReceived);
        }

        public void closePressed() {
            _presenter.closePressed();
        }

        public void connectPressed() {
            _presenter.connectPressed();
        }
    }
}
