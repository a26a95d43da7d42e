/*
 * Drives the bottom game panel: the completed-task counter, the sale and viral-quest buttons, the
 * friends list, the first-login reward icon and a pulsing shop-sale arrow. Awake wires events on
 * the user, the friends service and the progress sync, then fills every widget once. Later user
 * and friend change events refresh the parts they affect. The shop arrow runs as a loop: a
 * coroutine waits four seconds, a tween shrinks or grows the arrow, and the tween's completion
 * starts the opposite step. OnDestroy removes every handler and stops that loop.
 */
using Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Facebook;
using Kitchen;
using LitJson;
using mapLib;
using Models;
using shop;
using Social;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DigitalRuby.Tween;
using utils;
using app;

namespace ui
{
    public class TDownPanelView : MonoBehaviour
    {
        /// <summary>
        /// A user change event with this field name makes OnChanged re-check whether the shop-sale
        /// arrow should show.
        /// </summary>
        public const string CHECK_SHOP_BUTTON_ANIMATION = "CHECK_SHOP_BUTTON_ANIMATION";
        
        [SerializeField]
        private GameObject _friendsList;
        [SerializeField]
        private GameObject _tasksCounter;
        public GameObject taskButton;
        [SerializeField]
        private GameObject _saleButton;
        [SerializeField]
        private GameObject _getForFreeBtn;
        
        [SerializeField]
        private Text _saleCount;
        [SerializeField]
        private GameObject[] _discountIcons;
        [SerializeField]
        private GameObject _rewardHolder;
        [SerializeField]
        private Image _reward;
        [SerializeField]
        private Text _rewardTxt;
        [SerializeField]
        private TVipStatus _vipStatus;

        [SerializeField]
        private GameObject _shopSaleArrow;

        private Text _tasksField;
        private TListView _friendsScrollableList;
        private IUIManager _uiManager;
        private ILog _log;
        private TMapNavigator _mapNavigator;
        
        /// <summary>
        /// Reflects the visibility that updateTaskButton sets, so it is true only while the
        /// completed-task count is above zero.
        /// </summary>
        public bool isTaskAvailable
        {
            get { return _tasksCounter.activeSelf; }
        }
        
        private ITFriends _friends;
        private ISocialManager _socManager;
        private FlashVars _flashVars;
        private ILibrary _library;
        /// <summary>
        /// Set at the end of Awake and cleared in OnDestroy, so it is null before the panel is
        /// awake and after it is destroyed.
        /// </summary>
        public static TDownPanelView instance = null;
        
        private bool _isFriendsAsked = false;

        [Inject]
        public void Construct(ITFriends friends, IUIManager uiManager, TMapNavigator mapNavigator, ILog log, ISocialManager socManager, FlashVars flashVars, ILibrary library)
        {
            _friends = friends;
            _uiManager = uiManager;
            _mapNavigator = mapNavigator;
            _log = log;
            _socManager = socManager;
            _flashVars = flashVars;
            _library = library;
        }


        private void Awake()
        {
            _friendsScrollableList = gameObject.GetComponentInChildren<TListView>();
            // Must be found before updateTaskButton runs below, because that method writes to this
            // text field.
            _tasksField = _tasksCounter.transform.GetComponentInChildren<Text>();

            updateTaskButton(Game.instance.user.completeTask.Count);
            updateActionsButton();
            
            // When the user is already logged in, the panel fills itself now instead of waiting
            // for the friends-loaded event.
            if (_socManager.isLoggedIn)
            {
                    if (!_isFriendsAsked)
                    {
                        onSocialLogin();
                    }
                    onComplete(true);
            }

            _friends.OnChanged += OnFriendsChange;
            Game.instance.user.OnChanged += OnChanged;
            // Removing the handler before adding it keeps a single subscription, since
            // onSocialLogin repeats the same pair.
            SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;
            SyncProgressManager.onProgressUiUpdate += onProgressUiUpdate;
            setFbFirstLoginRewardIcon();
            checkShopButtonAnimation();
            instance = this;
        }

        private void onProgressUiUpdate(ProgressUpdateType type)
        {
            // Only DownPanel updates are handled; other progress types are ignored.
            if (type == ProgressUpdateType.DownPanel)
            {
                Game.instance.user.updateTasksProgress();
                Game.instance.user.updateViralQuestProgress();
            }
        }

        
        private void setFbFirstLoginRewardIcon()
        {
            
            var rewardData = RewardCalculation.CalculateReward(Game.instance.gameXML["device"]["firstLogin"], _library);
            _reward.sprite = rewardData.rewardSprite;
            _rewardTxt.text = "x" + rewardData.rewardCount;
            // The holder stays visible only while the user can still claim the reward, even though
            // the sprite and count are always refreshed.
            _rewardHolder.SetActive(Game.instance.user.isFbRewardCanBeReceived);
        }

        private void OnFriendsChange(string field, object o, object arg3)
        {

            switch (field)
            {
                case "friendsUpdated":
                {
                    // The event payload is cast to bool and passed on; onComplete does not read
                    // it.
                    onComplete((bool) o);
                }
                    break;
            }    
        }
        
        private void onSocialLogin()
        {
            Debug.Log("[ TDownPanelView ] onSocialLogin");
            // Marks the friends request as done so that Awake does not call this method a second
            // time.
            _isFriendsAsked = true;
            updateTaskButton(Game.instance.user.completeTask.Count);
            updateActionsButton();
            SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;
            SyncProgressManager.onProgressUiUpdate += onProgressUiUpdate;
        }
        
        private void onSocialLogOut()
        {
           _friendsScrollableList.dataProvider = null;
        }

        private void OnEnable()
        {
            // Each handler is removed before it is added, so enabling the panel again does not
            // attach a duplicate.
            SocialManager.OnFriendsLoaded -= onSocialLogin;
            SocialManager.OnLogout -= onSocialLogOut;
            SocialManager.OnFriendsLoaded += onSocialLogin;
            SocialManager.OnLogout += onSocialLogOut;
        }

        [Inject]
        public void Construct(ITFriends friends, IUIManager uiManager, TMapNavigator mapNavigator, ILog log)
        {
            _friends = friends;
            _uiManager = uiManager;
            _mapNavigator = mapNavigator;
            _log = log;
        }
        

        private void OnChanged(string field, object oldValue, object newValue)
        {
            switch (field)
            {
	            case "sendGift":
	                _friendsScrollableList.updateFriendsList();
	                break;

                case TDownPanelView.CHECK_SHOP_BUTTON_ANIMATION:
                    checkShopButtonAnimation();
                    break;
            }

            // Runs after every user change, whatever the field, so the reward holder follows the
            // current claim state.
            setFbFirstLoginRewardIcon();
        }
        
        public void updateTaskButton(int completedTaskCount)
        {
            // A count of zero or less hides the counter, but the text is still written.
            _tasksCounter.SetActive(completedTaskCount > 0);
            _tasksField.text = completedTaskCount.ToString();
        }

        
        

        private void onComplete(bool obj)
        {
            updateFriendsList();
            Game.instance.initFriendsProgress();
        }

        private void updateFriendsList()
        {
            // App friends get level + 1 and non-app friends get -1. Sorting by level in descending
            // order puts app friends first, highest level leading, and non-app friends last. For
            // example, app levels 4 and 9 become 10 and 5 and list before any -1 entries.
            var friends = getFriendListData(Game.instance.user.appFriends, true);

            if (Game.instance.user.noAppFriendsOnline != null && Game.instance.user.noAppFriendsOnline.Count > 0)
            {
                if(friends.Count>0)
                {
                    getFriendListData(Game.instance.user.noAppFriendsOnline, false).ForEach(item =>
                    {
                        friends.Add(item);
                    });
                }
                else
                {
                    friends = getFriendListData(Game.instance.user.noAppFriendsOnline, false);
                }
            }
	     // OrderByDescending is a stable sort, so the equal -1 entries keep the order they were
	     // added in.
	     friends = friends.OrderByDescending(x => x.level).ToList();
		
            _friendsScrollableList.dataProvider = friends;
        }

        private List<FriendListData> getFriendListData(List<BaseUser> array, bool isApp)
        {
            List<FriendListData> list = new List<FriendListData>();
            // A null source list produces an empty list rather than an exception.
            if (array != null)
            {
                foreach (var user in array)
                {
                    FriendListData item = new FriendListData();
                    item.level = isApp ? user.level+1 : -1;
                    item.iconUrl = user.bigImageUrl;
                    // The name is first and last name joined by one space.
                    item.name = user.firstname + ' ' + user.lastname;
                    item.id = user.uid;
                    list.Add(item);
                }
            }
            return list;
        }

        public void updateActionsButton()
        {
            // The sale button shows only when an offer exists, contains "i", and the user is level
            // 17 or above.
            if (Game.instance.user.secondOffer != null &&
                JsonDataAdapter.hasOwnProperty(Game.instance.user.secondOffer, "i") &&
                (Game.instance.user.level > 16))
            {
                _saleButton.SetActive(true);

                // Without a "d" key the button shows but the discount icons and the count text are
                // left as they were.
                if (JsonDataAdapter.hasOwnProperty(Game.instance.user.secondOffer, "d"))
                {
                    var discount = Game.instance.user.secondOffer["d"].ToString();
                    for (int i = 0; i < _discountIcons.Length; i++)
                    {
                        // A discount of "30" activates every icon whose name contains "30". Icons
                        // that don't match are hidden.
                        _discountIcons[i].SetActive(_discountIcons[i].name.IndexOf(discount) != -1);
                    }
                    _saleCount.text = Game.instance.user.secondOffer["d"] + "%";
                }
            }
            else
            {
                _saleButton.SetActive(false);
            }

	        // The viral button shows only when the quest info is a non-array object with an "s"
	        // key. It is shown for any "s" other than 2.
	        if (Game.instance.user.viralQuestInfo != null
		        && !Game.instance.user.viralQuestInfo.IsArray
		        && JsonDataAdapter.hasOwnProperty(Game.instance.user.viralQuestInfo,
			        "s"))
	        {
		        setViralButtonStatus(!((int)Game.instance.user.viralQuestInfo["s"] == 2));
	        }
	        else {
		        setViralButtonStatus(false);
	        }
        }

	    public void setViralButtonStatus(bool status) {
		    _getForFreeBtn.SetActive(status);
	    }

        public void tasksButtonPressed()
        {
            
            // The window opens on the map of the first completed task when the navigator has that
            // map. Otherwise it opens on the current map.
            if (Game.instance.user.completeTask.Count > 0 && _mapNavigator.maps[Game.instance.user.completeTask[0].mapId] != null)
                showTasksWindow(Game.instance.user.completeTask[0].mapId);
            else
                showTasksWindow(_mapNavigator.currentMapId);
                	
        }
	    
        private void wallPostComplete(bool obj)
        {
        }

        private void showTasksWindow(int mapId)
        {
            Window win = _uiManager.findWindow(typeof(WinTasksPopupWindow));

            // Returns early if a tasks window is already open, so only one is shown at a time.
            if (win != null) 
                return;
            
            Window window = _uiManager.showWindow(typeof (WinTasksPopupWindow), -1, (sender, result) =>
            {
                // A non-null result from the window is cast to a map id and the tasks window is
                // shown again for that map.
                if (result != null)
                {
                    showTasksWindow((int)result);
                }
            });

            WinTasksModel model = (WinTasksModel)window.model;
            model.setTasksData(mapId);
        }

        public void giftsButtonPressed() {
            _uiManager.showWindow(typeof(GiftWindow), -1, null);
        }



	    public void getForFreeButtonPressed()
	    {
			_uiManager.showWindow(typeof(TViralQuest), -1, null);
		}

        public void discountButtonPressed()
        {
            // Offers without "i" open nothing, which matches the rule that hides the sale button.
            if (JsonDataAdapter.hasOwnProperty(Game.instance.user.secondOffer, "i"))
                _uiManager.showWindow(typeof (TSecondOffer), -1, null);
        }

        public void checkShopButtonAnimation()
        {
            // The arrow is hidden first, so it stays hidden unless every check below passes.
            if (_shopSaleArrow != null)
            {
                _shopSaleArrow.SetActive(false);
            }

            if (!_socManager.isLoggedIn)
                return;
            if (TSalePanel.shopSalesObject != null)
            {
                // Sale data is keyed by the current map id as a string, so each map has its own
                // entry.
                if (JsonDataAdapter.hasOwnProperty(TSalePanel.shopSalesObject, _mapNavigator.currentMapId.ToString()))
                {
                    var mapSaleData = TSalePanel.shopSalesObject[_mapNavigator.currentMapId.ToString()];

                    if (JsonDataAdapter.hasOwnProperty(mapSaleData, "a") && JsonDataAdapter.hasOwnProperty(mapSaleData, "b"))
                    {
                        // The arrow shows when "a" is above zero and "b" is false. int.Parse and
                        // bool.Parse throw if these values are not plain number or boolean text.
                        if (int.Parse(mapSaleData["a"].ToString()) > 0 && !bool.Parse(mapSaleData["b"].ToString()) && _shopSaleArrow != null)
                        {
                            _shopSaleArrow.SetActive(true);
                            // Starts the loop with the hide step: after four seconds the arrow
                            // shrinks, and the two steps alternate after that.
                            hideCoroutine = StartCoroutine(twinkleHide());
                        }
                    }
                }
            }
        }

        private Coroutine hideCoroutine;
        private Coroutine showCoroutine;

        /// <summary>
        /// Stops any pending coroutine of the same direction before starting a new one, so only one
        /// wait per direction is stored in its field.
        /// </summary>
        private void twinkle(bool scaleDown)
        {
            if (scaleDown)
            {
                if (hideCoroutine != null)
                {
                    StopCoroutine(hideCoroutine);
                }
                hideCoroutine = StartCoroutine(twinkleHide());
            }
            else
            {
                if (showCoroutine != null)
                {
                    StopCoroutine(showCoroutine);
                }
                showCoroutine = StartCoroutine(twinkleShow());
            }
        }

        private IEnumerator twinkleHide()
        {
            // The arrow stays at its current scale for four seconds before each tween.
            yield return new WaitForSeconds(4.0f);
            twinkleTween(true);
        }

        private FloatTween scaleTween;

        private IEnumerator twinkleShow()
        {
            yield return new WaitForSeconds(4.0f);
            twinkleTween(false);
        }

        private void twinkleTween(bool scaleDown)
        {
            // Shrinking tweens the scale from 1 to 0, and growing tweens it from 0 to 1, linearly
            // over 0.5 seconds.
            scaleTween = _shopSaleArrow.Tween(_shopSaleArrow, scaleDown ? 1f : 0f, scaleDown ? 0f : 1f, 0.5f,
                TweenScaleFunctions.Linear, t =>
                {
                    // Only x and y follow the tween value. The two-argument Vector3 sets z to 0.
                    _shopSaleArrow.transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue);
                }, t =>
                {
                    scaleTween = null;
                    // On completion the tween reference is cleared and the opposite step is
                    // scheduled, which keeps the loop going.
                    twinkle(!scaleDown);
                });
        }

        private void OnDestroy()
        {

            // Clearing the static reference here keeps other code from reaching a destroyed panel
            // through it.
            instance = null;
            
            Game.instance.user.OnChanged -= OnChanged;
            _friends.OnChanged -= OnFriendsChange;
            SocialManager.OnFriendsLoaded -= onSocialLogin;
            SocialManager.OnLogout -= onSocialLogOut;

            SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }
            
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            if (scaleTween != null)
            {
                // DoNotModify stops the tween and leaves the arrow at whatever scale it had
                // reached.
                scaleTween.Stop(TweenStopBehavior.DoNotModify);
            }

            scaleTween = null;
        }
    }
}
