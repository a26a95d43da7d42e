/*
 * Gift window view that shows either a connect prompt or a horizontally scrolled grid of app
 * friends, with one prefab item per friend created through the container. Start picks the panel
 * from the presenter's login state. When logged out it waits for the friends service to report
 * "friendsUpdated" with true before building the grid; otherwise it builds the grid at once. Each
 * rebuild destroys the previous items, creates new ones and then removes friends matched by the
 * user's sendGift entries. Arrow buttons are shown only when there are more friends than
 * _totalItemsOnBoard, and pressing one pushes the scroll with a velocity.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Models;
using utils;
using ui;

using app;

namespace Kitchen
{
    public class GiftWindowView : MonoBehaviour, IWindowView
    {
        [Inject]
        private ILog _log;

        [Inject]
        private DiContainer _container;

        [Inject]
        private ITFriends _friends;

        [SerializeField]
        private GameObject _connectedFb;

        [SerializeField]
        private GameObject _disconnectedFb;

        [SerializeField]
        private Button _leftScrollButton;

        [SerializeField]
        private Button _rightScrollButton;

        [SerializeField]
        private GiftFriendItemView _giftItemPrefab;

        [SerializeField]
        private GridLayoutGroup _scrollGrid;

        [SerializeField]
        private RectTransform _scrollRectTransform;

        [SerializeField]
        private ScrollRect _scroll;
        
        /// <summary>
        /// Number of friend items that fit without scrolling; the arrow buttons stay hidden at or
        /// below this count.
        /// </summary>
        [SerializeField]
        private int _totalItemsOnBoard = 8;

        [SerializeField]
        private float _scrollVelocityByButton = 1500f;

        /// <summary>
        /// Grid items keyed by friend uid; an item removed by the sendGift filter stays here as a
        /// destroyed object until the next rebuild clears the dictionary.
        /// </summary>
        private Dictionary<string, GiftFriendItemView> _availableGiftFriends = new Dictionary<string, GiftFriendItemView>();

        private List<FriendListData> _friendsListData;
        private GiftWindowPresenter _presenter;
        private float _maskWidth;

        public GiftWindowView()
        {
        }

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (GiftWindowPresenter)presenter;
        }

        public void closePressed()
        {
            _presenter.closePressed();
        }

        public void connectFbPressed()
        {
            // The login result only switches panels; the grid itself is built when the friends
            // service reports an update.
            _presenter.connectFbPressed(setPanelStatus);
        }

        /// <summary>
        /// Scroll callback: with more friends than fit, the left arrow shows once x exceeds 0.01
        /// and the right arrow while x is below 1; otherwise both keep their current state.
        /// </summary>
        public void OnScrollItemChanged(Vector2 position)
        {
            if ((_friendsListData != null) && (_friendsListData.Count > _totalItemsOnBoard))
            {
                _leftScrollButton.gameObject.SetActive(position.x > 0.01f);
                _rightScrollButton.gameObject.SetActive(position.x < 1.0f);
            }
        }

        public void leftScrollButtonPressed()
        {
            // A position at or past the left edge is first moved just inside it. The push is a
            // velocity rather than an offset, so the distance travelled depends on the
            // ScrollRect's inertia settings.
            if(_scroll.normalizedPosition.x <= 0)
            {
                _scroll.normalizedPosition = new Vector2(0.01f, 0);
            }

            _scroll.velocity = new Vector2(-_scrollVelocityByButton, 0);
        }

        public void rightScrollButtonPressed()
        {
            // Mirrors the left button: a position at or past the right edge is moved just inside
            // it before the opposite push.
            if (_scroll.normalizedPosition.x >= 1)
            {
                _scroll.normalizedPosition = new Vector2(0.99f, 0);
            }

            _scroll.velocity = new Vector2(_scrollVelocityByButton, 0);
        }

        void Start()
        {
            _maskWidth = _scrollRectTransform.sizeDelta.x;
            _container.Bind<GiftFriendItemView>().FromComponentInNewPrefab(_giftItemPrefab).AsTransient();
            
            if(_leftScrollButton != null)
            {
                _leftScrollButton.gameObject.SetActive(false);
            }

            if (_rightScrollButton != null)
            {
                _rightScrollButton.gameObject.SetActive(false);
            }

            // The subscription is made only when logged out, so a grid built here in Start is not
            // rebuilt by later friend updates.
            if (!_presenter.isFbConnected)
            {
                _friends.OnChanged += OnFriendsChange;
            }
            else
            {
                updateFriends();
            }

            setPanelStatus(_presenter.isFbConnected);
        }

        private void OnFriendsChange(string field, object o, object arg3)
        {
            switch (field)
            {
                case "friendsUpdated":
                    {
                        // The event's second argument is cast to bool, so a "friendsUpdated"
                        // notification must carry a boolean there.
                        if ((bool) o)
                        {
                            updateFriends();
                        }
                        break;
                    }
            }
        }

        private void OnDestroy()
        {
            _container.Unbind<GiftFriendItemView>();
            // Runs even when Start never subscribed; removing a handler that was never added
            // leaves the delegate unchanged.
            _friends.OnChanged -= OnFriendsChange;
        }


        private  void setPanelStatus(bool isFbConnected)
        {
            _connectedFb.gameObject.SetActive(isFbConnected);
            _disconnectedFb.gameObject.SetActive(!isFbConnected);
        }

        private void updateFriends()
        {
            // Also covers event-driven calls that arrive while still logged out; the grid is then
            // left unchanged.
            if (!_presenter.isFbConnected)
               return;

            _friendsListData = _presenter.getFriendsData();

            // Each rebuild starts at the left edge: the right arrow appears only when there are
            // more friends than fit, and the left arrow stays hidden.
            if (_friendsListData.Count > _totalItemsOnBoard)
            {
                _leftScrollButton.gameObject.SetActive(false);
                _rightScrollButton.gameObject.SetActive(true);
            }
            else if (_friendsListData.Count <= _totalItemsOnBoard)
            {
                _leftScrollButton.gameObject.SetActive(false);
                _rightScrollButton.gameObject.SetActive(false);
            }
            else
            {
                _leftScrollButton.gameObject.SetActive(false);
                _rightScrollButton.gameObject.SetActive(false);
            }

            // Items from an earlier call are removed first, so each uid is added only once.
            foreach (var item in _availableGiftFriends.Values)
            {
                // The null check uses Unity's overloaded equality, so items already destroyed by
                // the sendGift filter are skipped.
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            _availableGiftFriends.Clear();

            initFriendsList(_friendsListData);
        }

        private void initFriendsList(List<FriendListData> friends)
        {
            foreach (var friend in friends)
            {
                GiftFriendItemView giftFriend = _container.Resolve<GiftFriendItemView>();

                GameObject go = giftFriend.gameObject;

                go.transform.SetParent(_scrollGrid.transform);
                go.transform.localScale = Vector3.one;

                giftFriend.initFriendItem(friend);

                // Add throws on a repeated uid, so the friend list must not contain the same id
                // twice.
                _availableGiftFriends.Add(friend.id, giftFriend); 
            }

            var sendGift = Game.instance.user.sendGift;
            foreach(var gift in sendGift)
            {
                // An entry removes a shown friend only when it has both "i" and "t", its "i"
                // matches a shown uid and its "t" equals "7"; any other entry is ignored.
                if(gift != null && 
                    JsonDataAdapter.hasOwnProperty(gift, "i") && 
                    JsonDataAdapter.hasOwnProperty(gift, "t") && 
                    _availableGiftFriends.ContainsKey(gift["i"].ToString()) && 
                    gift["t"].ToString() == "7")
                {
                    Destroy(_availableGiftFriends[gift["i"].ToString()].gameObject);
                }
            }
        }
    }
}
