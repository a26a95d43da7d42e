/*
 * Shows the end-of-level results window: gold earned, up to three stars, a horizontally scrolled
 * strip of rewards and, when the model reports a social connection, a vertically scrolled ranking
 * of friends. Start reads the presenter's FinishLevelModel and builds both lists from prefab
 * instances that the DI container creates. It then starts a coroutine that waits for the end of
 * the frame, calls endLevelCheck and records the scroll limits. From then on Update compares each
 * content position with those limits every frame to enable or grey out the arrow buttons. The
 * arrow handlers tween the content by one item per press.
 */
using DigitalRuby.Tween;
using Engine;
using Engine.Bindings;
using Engine.Localization;
using kitchenLib;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Kitchen
{
    public class FinishLevelView : MonoBehaviour, IWindowView, ISourceProvider
    {
        [SerializeField]
        private Text _earnCountText;
        [SerializeField]
        private Toggle _shareToggle;
        [SerializeField]
        private Button _friendTopScrollButton;
        [SerializeField]
        private Button _friendDownScrollButton;
        [SerializeField]
        private Image _starIconActive1;
        [SerializeField]
        private Image _starIconActive2;
        [SerializeField]
        private Image _starIconActive3;
        [SerializeField]
        private GameObject _friendsScrollContent;
        [SerializeField]
        private GameObject _rewardsScrollContent;
        [SerializeField]
        private GameObject _friendItemPrefab;
        [SerializeField]
        private GameObject _rewardItemPrefab;
        public ScrollRect RewardScrollController;
        public Button RewardScrollLeftBtn;
        public Button RewardScrollRightBtn;

        public GameObject CloseBtn;

        [SerializeField]
        private GameObject _noConnection;

        [SerializeField]
        private GameObject _connection;

        [SerializeField]
        private Text _nextButton;

        [Inject]
        private ILog _log;

        [Inject]
        private DiContainer _container;

        [Inject]
        private ILocalization _localization;

        private Vector2Tween _scrollTween;

        /// <summary>
        /// Filled by initRewardsPanel in creation order and exposed through getRewardItems; null
        /// until Start has run.
        /// </summary>
        private List<RewardItemView> _rewardItems;
        private List<GameObject> _friendItems;
        /// <summary>
        /// Height of one friend row plus the layout group's spacing, measured on the first created
        /// row; it stays 0 when no rows are built, which makes the top and bottom friend limits
        /// equal.
        /// </summary>
        private float _friendItemHeight = 0;

        private FinishLevelPresenter _presenter;
        private StartKitchenData _startKitchenData;
        private KitchenResult _kitchenResult;

        /// <summary>
        /// Scroll limits of the reward content's x position, floored to whole units; they stay zero
        /// until ScrollRewardsContentToLeft fills them, so the first Update checks against zero.
        /// </summary>
        private float _rewardPanelLeftMaxPos;
        private float _rewardPanelRightMaxPos;
        private float _rewardItemWidth;

        /// <summary>
        /// Number of items that fit without scrolling; the limits allow one item size of travel for
        /// each entry beyond it, so 5 rewards give 2 steps.
        /// </summary>
        private const int MAX_VISIBLE_REWARD_ITEMS = 3;
        private const int MAX_VISIBLE_FRIEND = 3;

        /// <summary>
        /// Friend limits are stored as negated local y, so pressing down lowers the checked value
        /// from the top limit toward the bottom one.
        /// </summary>
        private float _friendsPanelTopMaxPos;
        private float _friendsPanelBottomMaxPos;

        /// <summary>
        /// Tints for arrow images set by CheckButtonsForVisibility when it disables or re-enables a
        /// button; the two differ only in alpha.
        /// </summary>
        private Color _disableColor = new Color(1F, 1F, 1F, 0.5F);
        private Color _enableColor = new Color(1F, 1F, 1F, 1F);
        private RectTransform _rewardRect;

        public GameObject getGameObject()
        {
            return this.gameObject;
        }

        /// <summary>
        /// Must run before Unity calls Start, which casts _presenter.model without a null check;
        /// the cast throws if a presenter of another type is passed.
        /// </summary>
        public void init(IWindowPresenter presenter)
        {
            _presenter = (FinishLevelPresenter)presenter;
        }

        void Start()
        {
            FinishLevelModel model = (FinishLevelModel)_presenter.model;
            _startKitchenData = model.startKitchenData;
            _kitchenResult = model.kitchenResult;

            {
                // Transient bindings make each Resolve in the init methods create a new copy of
                // the prefab and return its component; OnDestroy removes both bindings.
                _container.Bind<FriendItemView>().FromComponentInNewPrefab(_friendItemPrefab).AsTransient();
                _container.Bind<RewardItemView>().FromComponentInNewPrefab(_rewardItemPrefab).AsTransient();

                _earnCountText.text = _kitchenResult.gold.ToString();
                // Set before initRewardsPanel and the coroutine because the coroutine, Update and
                // the reward scroll handlers read its anchored position.
                _rewardRect = _rewardsScrollContent.GetComponent<RectTransform>();
                initRewardsPanel(model.getRewards());
                
                // Without a connection the friends list is never built, and the share toggle is
                // hidden and forced off, so nextPressed reports no sharing.
                if (model.isFbConnected)
                {
                    _noConnection.SetActive(false);
                    _connection.SetActive(true);
                    _shareToggle.gameObject.SetActive(true);
                    initFriendsPanel();
                }
                else
                {
                    _noConnection.SetActive(true);
                    _connection.SetActive(false);
                    _shareToggle.gameObject.SetActive(false);
                    _shareToggle.isOn = false;
                }

                // Localization key is "ON_MAP" for a bonus level and "NEXT" for any other level.
                _nextButton.text = _localization[model.startKitchenData.location.isBonusLevel ? "ON_MAP" : "NEXT"];
            }

            // getStarsByGold turns the earned gold into a star count; setStars shows no star for a
            // count outside 1 to 3.
            setStars(_startKitchenData.location.location.getStarsByGold(_kitchenResult.gold));
            StartCoroutine(ScrollRewardsContentToLeft());
        }

        /// <summary>
        /// Deferred to the end of the frame so that the items added in Start have been through a
        /// frame before positions are read as limits.
        /// </summary>
        IEnumerator ScrollRewardsContentToLeft()
        {
            yield return new WaitForEndOfFrame();
            _presenter.endLevelCheck();
            // The strip is reset to its left edge first, because that position is then recorded as
            // the left limit.
            RewardScrollController.horizontalNormalizedPosition = 0;

            // Floored like the position passed by CheckRewardsButtonsForVisibility, so a strip at
            // rest on the left edge compares equal, e.g. 12.7 becomes 12 in both.
            _rewardPanelLeftMaxPos = Mathf.FloorToInt(_rewardRect.anchoredPosition.x);
            // Left limit minus one item width for each reward beyond three: left 0, width 200 and
            // 5 rewards give 0 - 200 * 2 = -400. With three or fewer rewards the result lies at or
            // right of the left limit, so both reward arrows are disabled.
            _rewardPanelRightMaxPos = Mathf.FloorToInt(_rewardPanelLeftMaxPos - (_rewardItemWidth * (_rewardsScrollContent.transform.childCount - MAX_VISIBLE_REWARD_ITEMS)));
           
            _friendsPanelTopMaxPos = -_friendsScrollContent.transform.localPosition.y;
            _friendsPanelBottomMaxPos = _friendsPanelTopMaxPos - (_friendItemHeight * (_friendsScrollContent.transform.childCount - MAX_VISIBLE_FRIEND));
            // Arrows become visible only when there are more rows than fit; the check runs first
            // so they appear already tinted for the current position.
            if (_friendsScrollContent.transform.childCount > MAX_VISIBLE_FRIEND)
            {
                CheckFriendsButtonsForVisibility();
                _friendDownScrollButton.gameObject.SetActive(true);
                _friendTopScrollButton.gameObject.SetActive(true);
            }
            else
            {
                _friendDownScrollButton.gameObject.SetActive(false);
                _friendTopScrollButton.gameObject.SetActive(false);
            }
            if (_rewardsScrollContent.transform.childCount > MAX_VISIBLE_REWARD_ITEMS)
            {
                CheckRewardsButtonsForVisibility();
                RewardScrollLeftBtn.gameObject.SetActive(true);
                RewardScrollRightBtn.gameObject.SetActive(true);
            }
            else
            {
                RewardScrollLeftBtn.gameObject.SetActive(false);
                RewardScrollRightBtn.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// Runs every frame, so a button that a scroll handler switched off is re-enabled on the
        /// next frame unless the content sits at that limit.
        /// </summary>
        void Update()
        {
            CheckFriendsButtonsForVisibility();
            CheckRewardsButtonsForVisibility();
        }

        public List<RewardItemView> getRewardItems
        {
            get { return _rewardItems; }
        }

        /// <summary>
        /// Moves content left by one item width, or by less when fewer units remain before the
        /// right limit: at x -300 with limit -400 and width 200 the step is min(200, 100) = 100.
        /// </summary>
        public void ScrollRewardsRight()
        {
            if (!RewardScrollRightBtn.enabled)
                return;
            float width = Mathf.Min(_rewardItemWidth, Mathf.FloorToInt(_rewardRect.anchoredPosition.x) - _rewardPanelRightMaxPos);
            var va = _rewardsScrollContent.transform.localPosition.x - width;
            TweenScroll(_rewardsScrollContent, va,false);
            // A repeated call returns early until Update's next check turns the button back on.
            RewardScrollRightBtn.enabled = false;
        }

        public void ScrollRewardsLeft()
        {
            if (!RewardScrollLeftBtn.enabled)
                return;
            // Same as the right scroll mirrored: the step is the smaller of one item width and the
            // distance left to the left limit.
            float width = Mathf.Min(_rewardItemWidth, _rewardPanelLeftMaxPos - Mathf.FloorToInt(_rewardRect.anchoredPosition.x));
            var va = _rewardsScrollContent.transform.localPosition.x + width;
            TweenScroll(_rewardsScrollContent, va, false);
            RewardScrollLeftBtn.enabled = false;
        }

        private void CheckRewardsButtonsForVisibility()
        {
            CheckButtonsForVisibility(Mathf.FloorToInt(_rewardRect.anchoredPosition.x), _rewardPanelLeftMaxPos, _rewardPanelRightMaxPos, RewardScrollLeftBtn, RewardScrollRightBtn);
        }

        private void CheckFriendsButtonsForVisibility()
        {
            // Passes the negated local y, so the top button is checked against the top limit and
            // the down button against the bottom one.
            CheckButtonsForVisibility(-_friendsScrollContent.transform.localPosition.y, _friendsPanelTopMaxPos, _friendsPanelBottomMaxPos, _friendTopScrollButton, _friendDownScrollButton);
        }

        /// <summary>
        /// btnMax is disabled once contentPos reaches or passes min, and btnMin once contentPos
        /// reaches or falls below max. For rewards, min and max are the left and right limits; for
        /// friends they are the top and bottom limits. State and tint change only when they differ
        /// from the button's current enabled state.
        /// </summary>
        private void CheckButtonsForVisibility(float contentPos, float min, float max, Button btnMax, Button btnMin)
        {
            bool maxIsEnabled = btnMax.enabled;
            bool minIsEnabled = btnMin.enabled;
            if (contentPos >= min)
            {

                if (maxIsEnabled)
                {
                    btnMax.enabled = false;
                    btnMax.image.color = _disableColor;
                }

            }
            else
            {
                if (!maxIsEnabled)
                {
                    btnMax.enabled = true;
                    btnMax.image.color = _enableColor;
                }
            }

            if (contentPos <= max)
            {
                if (minIsEnabled)
                {
                    btnMin.enabled = false;
                    btnMin.image.color = _disableColor;
                }
            }
            else
            {
                if (!minIsEnabled)
                {
                    btnMin.enabled = true;
                    btnMin.image.color = _enableColor;
                }
            }
        }



        #region interface ISourceProvider

        /// <summary>
        /// Answers a binding lookup for "TLocation" with the level's location; any other name
        /// yields null.
        /// </summary>
        public object getSource(string name)
        {
            if (name == "TLocation")
            {
                return _startKitchenData.location;
            }
            else
            {
                return null;
            }
        }

        #endregion

        public void closePressed()
        {
            _presenter.closePressed();
        }

        public void nextPressed()
        {
            // Hands the share toggle state to the presenter together with the next action.
            _presenter.nextPressed(_shareToggle.isOn);
        }

        public void shopPressed()
        {
            _log.logFormat("[FinishLevelView] Кнопка Магазин");
            _presenter.shopPressed();
        }

        public void invitePressed()
        {
            _presenter.invitePressed();
        }

        public void friendTopScrollPressed()
        {
            if (!_friendTopScrollButton.enabled)
                return;
            // Lowers local y by one row height, which raises the negated position toward the top
            // limit.
            var va = _friendsScrollContent.transform.localPosition.y - _friendItemHeight;
            TweenScroll(_friendsScrollContent, va);
            _friendTopScrollButton.enabled = false;
        }

        public void friendDownScrollPressed()
        {
            if (!_friendDownScrollButton.enabled)
                return;
            // Raises local y by one row height, moving the negated position toward the bottom
            // limit.
            var va = _friendsScrollContent.transform.localPosition.y + _friendItemHeight;
            TweenScroll(_friendsScrollContent, va);
            _friendDownScrollButton.enabled = false;
        }

        /// <summary>
        /// Animates localPosition to the target over 0.4 seconds with quadratic ease-out. Only x
        /// changes when isVertical is false and only y otherwise; the completion callback does
        /// nothing.
        /// </summary>
        private void TweenScroll(GameObject scrollContent, float offsetValue, bool isVertical = true)
        {
            Vector2 val = scrollContent.transform.localPosition;
            Vector2 targetVal = new Vector2(val.x, offsetValue);
            if (!isVertical)
                targetVal = new Vector2(offsetValue, val.y);

            scrollContent.gameObject.Tween("MoveScroll", val, targetVal, 0.4f, TweenScaleFunctions.QuadraticEaseOut, t =>
            {
                scrollContent.transform.localPosition = t.CurrentValue;
            }, t => {
            });
        }

        public void connectPressed()
        {
            _presenter.connectPressed();
        }

        private void initFriendsPanel()
        {
            // Rows keep the presenter's order and show their 1-based place, e.g. the third entry
            // gets "3".
            List<FriendListData> friendList = _presenter.getFriendsData();
            _friendItems = new List<GameObject>();
            int maxFriends = friendList.Count;
            for (int i = 0; i < maxFriends; ++i)
            {
                FriendItemView friendItemView = _container.Resolve<FriendItemView>();

                GameObject go = friendItemView.gameObject;
                go.transform.SetParent(_friendsScrollContent.transform);
                go.transform.localScale = new Vector3(1, 1, 1);
                FriendItemView item = go.GetComponent<FriendItemView>();
                item.setData(friendList[i]);
                item.orderText.text = (i + 1).ToString();
                // A row click calls challengeFriend with that row's uid, which goes on to the
                // presenter.
                item.OnClick = challengeFriend;
                // Measured only once, on the first row, and assumes all rows share that height.
                if (_friendItemHeight == 0)
                {
                    RectTransform rt = go.GetComponent<RectTransform>();
                    _friendItemHeight = rt.rect.height + _friendsScrollContent.GetComponent<VerticalLayoutGroup>().spacing;
                }
                _friendItems.Add(go);
            }
        }

        private void challengeFriend(string uid)
        {
            _presenter.challengeFriendPressed(uid);
        }

        private void initRewardsPanel(List<RewardData> rewards)
        {
            _rewardItems = new List<RewardItemView>();

            // Width comes from the prefab rather than a created item and does not include any
            // layout spacing.
            _rewardItemWidth = _rewardItemPrefab.GetComponent<RectTransform>().rect.width;

            for (int i = 0; i < rewards.Count; ++i)
            {
                RewardItemView rewardItemView = _container.Resolve<RewardItemView>();

                rewardItemView.transform.SetParent(_rewardsScrollContent.transform);
                rewardItemView.transform.localScale = new Vector3(1, 1, 1);
                rewardItemView.setData(rewards[i]);
                _rewardItems.Add(rewardItemView);
             
            }
        }

        /// <summary>
        /// Each count enables that many star images in order; 0, negatives and values above 3 hide
        /// all three.
        /// </summary>
        private void setStars(int countStars)
        {
            switch (countStars)
            {
                case 1: _starIconActive1.enabled = true;
                    _starIconActive2.enabled = false;
                    _starIconActive3.enabled = false;
                    break;
                case 2:
                    _starIconActive1.enabled = true;
                    _starIconActive2.enabled = true;
                    _starIconActive3.enabled = false;
                    break;
                case 3:
                    _starIconActive1.enabled = true;
                    _starIconActive2.enabled = true;
                    _starIconActive3.enabled = true;
                    break;
                default:
                    _starIconActive1.enabled = false;
                    _starIconActive2.enabled = false;
                    _starIconActive3.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Unbinding lets the next window of this type bind the prefabs again in its own Start
        /// without a second binding for the same type.
        /// </summary>
        public void OnDestroy()
        {
            _container.Unbind<RewardItemView>();
            _container.Unbind<FriendItemView>();

            if (_scrollTween != null)
                _scrollTween.Stop(TweenStopBehavior.DoNotModify);

            _scrollTween = null;
        }
    }

    /// <summary>
    /// Data for one reward entry that initRewardsPanel hands to a RewardItemView: its kind, a
    /// quantity and an item model.
    /// </summary>
    public class RewardData
    {
        public enum RewardType
        {
            Energy,
            Keys,
            Money,
            Gold,
            Item
        }

        public RewardType type;
        public int amount;

        public Models.MItem rewardItem;
    }
}
