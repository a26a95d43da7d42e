/*
 * Shows the user's social messages in a scrolled list and applies each one when its item reports
 * it. Start stops at a not-connected notice for users who aren't logged in; otherwise it binds the
 * item prefab in the DI container, builds one MessageItemView per entry of the user's JSON lists
 * and measures an item's height for paged scrolling. Each list has its own handler, which applies
 * the message's effect (credit a gift, open a window, fill an unlock slot), removes the entry from
 * that list, destroys the item and tells the user model to refresh its messages.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using Zenject;

using Engine;

using Server;

using NoAvatar = utils.AvatarDataManager;
using LitJson;
using Engine.Localization;

using utils;
using app;

namespace Kitchen
{
    public class MessageWindowView : MonoBehaviour, IWindowView
    {
        [Inject] private readonly ILog _log;
        [Inject] private readonly DiContainer _container;
        [Inject] private readonly IUIManager _uiManager;
        [Inject] private readonly Net.IServerFacade _serverFacade;
        [Inject] private readonly utils.OfferLoader _offerLoader;

        [Inject] private readonly Models.IMUser _user;

        [Inject] private readonly Social.ISocialManager _socialManager;
        [Inject] private mapLib.IUnlocksAll _unlocksAll;

        [SerializeField] private GameObject _messagesScrollContent;
        [SerializeField] private MessageItemView _messagesItemPrefab;

        [SerializeField] private Button _scrollUpButton;
        [SerializeField] private Button _scrollDownButton;

        [SerializeField] private Text _emptyDescription;
        [SerializeField] private Text _fbNotConnected;

        /// <summary>
        /// Prefab height plus layout spacing: one scroll step per message.
        /// </summary>
        private float _messageItemHeight;
        /// <summary>
        /// Content Y at Start; scrolling up is clamped to it.
        /// </summary>
        private float _scrollContentStartPosition;

        private IMessageWindowPresenter _presenter;
        private List<MessageItemView> _messages = new List<MessageItemView>();
        private List<GameObject> _messageItems;

        /// <summary>
        /// Items added so far, capped just over 100 by addMessage; after a removal with updateList
        /// it is reset to the number of live items.
        /// </summary>
        private int _messagesCount;

        /// <summary>
        /// Premium asks answered while this window is open; see deletePremiumAsk.
        /// </summary>
        private int _countPremium;

        private const int COUNT_HELP_PREMIUM = 3;   //  3 человека можно просить премиум в течение 24 часов включая первый день
        private const int COUNT_MESSAGES_PER_WINDOW = 3;

        private void Start()
        {
            if (!_socialManager.isLoggedIn)
            {
                _fbNotConnected.gameObject.SetActive(true);
                return;
            }

            // Each Resolve of MessageItemView now creates a new prefab instance, so this has to
            // precede initMessageList.
            _container.Bind<MessageItemView>().FromComponentInNewPrefab(_messagesItemPrefab).AsTransient();

            initMessageList();
            updateMessages();

            // Measured once, from the prefab rather than a live item. Example: height 120 and
            // spacing 10 give 130, so one page of three messages scrolls 390.
            if (_messageItemHeight == 0)
            {
                RectTransform itemRectTransform = _messagesItemPrefab.transform as RectTransform;
                _messageItemHeight = itemRectTransform.rect.height + _messagesScrollContent.GetComponent<VerticalLayoutGroup>().spacing;
                _scrollContentStartPosition = _messagesScrollContent.transform.localPosition.y;
            }

            // Up starts hidden since the list is at its top; down shows only when more than three
            // messages exist.
            if (_messagesCount > COUNT_MESSAGES_PER_WINDOW)
            {
                _scrollUpButton.gameObject.SetActive(false);
                _scrollDownButton.gameObject.SetActive(true);
            }
            else
            {
                _scrollUpButton.gameObject.SetActive(false);
                _scrollDownButton.gameObject.SetActive(false);
            }
        }

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (IMessageWindowPresenter)presenter;
        }

        public void closePressed(int level)
        {
            _presenter.closePressed(level);
        }

        //  список сообщений
        private void initMessageList()
        {
            // The order of these calls is the display order and also decides which lists are
            // dropped once the cap is reached. Each handler passed here is the one its items call
            // when acted on.
            createMessagesByObject(_user.gifts, deleteMessage, "i", "t", "k");
            createMessagesById(_user.unlocksAskers, deleteUnlocksAskers, "3", "without_key_askers");
            createMessagesById(_user.unlocksHelpers, deleteUnlocksHelpers, "4", "without_key_helpers");

            createMessagesById(_user.friendsWhoAreAskingForEnergy, deleteEnergyAskers, "5", "without_key_helpers");
            createMessagesById(_user.friendsWhoHaveHelpedMe, deleteEnergyHelpers, "6", "without_key_helpers");
            // Premium entries carry the friend id in u and have no type field, so the fixed types
            // 8 and 9 are used; notify entries read action, text and extra data from o, t and d.
            createMessagesByObject(_user.friendsWhoAreAskingForPremium, deletePremiumAsk, "u", "", "", "i", "8");
            createMessagesByObject(_user.friendsWhoHaveHelpedMePremium, deletePremiumHelpers, "u", "", "", "i", "9");
            createMessagesByObject(_user.notifyMessages, deleteNotifyMessage, "i", "", "", "", "10", "o", "t", "d");
        }

        /// <summary>
        /// Entries here are bare id strings; the message type and key are the same for the whole
        /// list.
        /// </summary>
        private void createMessagesById(List<JsonData> data, System.Action<MessageItemView, bool> handler, string type, string key = "")
        {
            // addMessage stops a list once the 101st item is added, and this check then skips
            // every later list, so at most 101 items are shown.
            if (_messagesCount > 100)
            {
                return;
            }

            for (int i = 0; i < data.Count; i++)
            {
                if (!addMessage(new MMessage(_container, (string)data[i], type, handler, key)))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The string arguments are field names inside each JSON element, except type, which is the
        /// message type used only when typeName is empty; an empty key or item name gives an empty
        /// value.
        /// </summary>
        private void createMessagesByObject(List<JsonData> data, System.Action<MessageItemView, bool> handler, string id, string typeName, string key, string item = "", string type = "", string action = "", string text = "", string msgData = "")
        {
            if (_messagesCount > 100)
            {
                return;
            }

            foreach (JsonData elem in data)
            {
                string idValue = elem[id].ToString();
                string typeValue = string.Empty;

                if (string.IsNullOrEmpty(typeName))
                {
                    typeValue = type;
                }
                else
                {
                    typeValue = elem[typeName].ToString();
                }

                System.Action<MessageItemView, bool> handlerClick = handler;

                string keyValue = string.Empty;
                if (string.IsNullOrEmpty(key))
                {
                    keyValue = string.Empty;
                }
                else
                {
                    keyValue = (string)elem[key];
                }

                string itemValue = string.Empty;
                if (string.IsNullOrEmpty(item))
                {
                    itemValue = string.Empty;
                }
                else
                {
                    itemValue = (string)elem[item];
                }

                int actionType = 0;
                // action, text and msgData name optional fields; an element without them gets
                // ACTION_NONE, empty text and null data.
                if(JsonDataAdapter.hasOwnProperty(elem, action))
                {
                    actionType = (int)elem[action];
                }
                else
                {
                    actionType = MMessage.ACTION_NONE;
                }

                string messageText = string.Empty;
                if(JsonDataAdapter.hasOwnProperty(elem, text))
                {
                    messageText = (string)elem[text];
                }
                else
                {
                    messageText = string.Empty;
                }

                JsonData messageData;
                if(JsonDataAdapter.hasOwnProperty(elem, msgData))
                {
                    messageData = elem[msgData];
                }
                else
                {
                    messageData = null;
                }

                MMessage mMessage = new MMessage(_container, idValue, typeValue, handlerClick, keyValue, itemValue, actionType, messageText, messageData);

                if (!addMessage(mMessage))
                {
                    break;
                }
            }
        }

        private bool addMessage(MMessage model)
        {
            // A new prefab instance per message, from the binding made in Start.
            MessageItemView itemView = _container.Resolve<MessageItemView>();

            itemView.gameObject.transform.SetParent(_messagesScrollContent.transform);
            // SetParent keeps the world transform by default, so the local scale is reset to match
            // the content.
            itemView.gameObject.transform.localScale = Vector3.one;

            itemView.setData(model);
            _messages.Add(itemView);

            _messagesCount++;

            // Returning false once the count passes 100 makes the callers stop adding.
            return (_messagesCount > 100) ? false : true;
        }

        /// <summary>
        /// Finds the first entry that is either a string equal to the item's id or an object whose
        /// idName field equals it, removes it and returns it; if nothing matched, the new empty
        /// JsonData is returned. The item view is removed and destroyed in every case.
        /// </summary>
        private JsonData removeMessage(List<JsonData> data, MessageItemView message, bool updateList = true, string idName = "")
        {
            JsonData removingData = new JsonData();
            foreach (JsonData elem in data)
            {
                if(elem.IsString && (string)elem == message.id)
                {
                    removingData = elem;
                    break;
                }

                if (JsonDataAdapter.hasOwnProperty(elem, idName))
                {
                    string id = elem[idName].ToString();
                    if (id == message.id)
                    {
                        removingData = elem;
                        break;
                    }
                }
            }

            if (data.Contains(removingData))
            {
                data.Remove(removingData);
            }

			_messages.Remove(message);
            Destroy(message.gameObject);
            _user.updateMessages();

			// With updateList false the empty label and _messagesCount are left unchanged.
			if (updateList)
			{
				updateMessages();
				_messagesCount = _messages.Count;
			}

            return removingData;
		}

		private void deleteNotifyMessage(MessageItemView message, bool updateList = true)
		{
            // The action runs first and the entry is removed afterwards, whatever the action was;
            // quiz and tournament actions close this window before opening theirs.
            switch (message.model.actionType)
            {
                case MMessage.ACTION_OPEN_QUIZ:
                    closePressed(0);
                    Models.InteractWithQuiz.instance.openQuizInterface();
                    break;
                case MMessage.ACTION_OPEN_BANK:
                    OnlineChecker.checkOnline(() =>
                    {
						BankModel.show(true, _uiManager, -1, _serverFacade);
					}, true);
					break;
				case MMessage.ACTION_OPEN_OFFER:
                    {
						// The first user action that has an f field is passed to the offer window;
						// if none has one, data stays null. The window opens only while logged in.
						JsonData data = null;
						System.Collections.IDictionary dict = _user.actions;
						foreach (string key in dict.Keys)
						{
							if(JsonDataAdapter.hasOwnProperty(_user.actions[key], "f"))
							{
								data = _user.actions[key];
								break;
							}
						}

						if(_socialManager.isLoggedIn)
						{
							_uiManager.showWindow(typeof(TOfferWin)).setData(data, _offerLoader.offerAssets);
						}
                    }
					break;
				case MMessage.ACTION_OPEN_ENERGY_SHOP:
					_uiManager.showWindow(typeof(TBuyEnergy));
					break;
                case MMessage.ACTION_TOURNAMENT_START:
                {
                    closePressed(0);
                    if(_socialManager.isLoggedIn)
                    {
                        _uiManager.showWindow(typeof(TTournamentInfo));
                    }
                }
                break;
                case MMessage.ACTION_TOURNAMENT_END:
                {
                    closePressed(0);
                    // A reward of -1, meaning the message had no t.i value, opens no reward
                    // window.
                    if(message.model.reward >= 0)
                    {
                        _uiManager.showWindow(typeof(TTournamentReward)).setData(message.model.reward);
                    }
                }
                break;
            }

			removeMessage(_user.notifyMessages, message, updateList, "i");
		}

        private void deleteUnlocksAskers(MessageItemView message, bool updateList = true)
        {
            removeMessage(_user.unlocksAskers, message, updateList);
        }

        private void deleteEnergyAskers(MessageItemView message, bool updateList = true)
        {
            removeMessage(_user.friendsWhoAreAskingForEnergy, message, updateList);
        }

        private void deleteEnergyHelpers(MessageItemView message, bool updateList = true)
        {
            // The returned entry, or the empty JsonData when nothing matched, is added to the list
            // of friends the user has sent energy requests to.
            JsonData removedData = removeMessage(_user.friendsWhoHaveHelpedMe, message, updateList);

            _user.friendsWhomISentEnergyRequest.Add(removedData);
        }

        private void deletePremiumHelpers(MessageItemView message, bool updateList = true)
        {
            // Entries are matched by their u field; the list left afterwards is written to local
            // data under b.
            removeMessage(_user.friendsWhoHaveHelpedMePremium, message, updateList, "u");

            JsonData data = new JsonData();

            List<JsonData> toRemove = _user.friendsWhoHaveHelpedMePremium;
            foreach (JsonData elem in toRemove)
            {
                if ((string)elem["u"] == message.id)
                {
                    data = elem;
                    break;
                }
            }

            _user.friendsWhoHaveHelpedMePremium.Remove(data);

            updateAinLocalAI(_user.friendsWhoHaveHelpedMePremium, "b");
        }

        private void deletePremiumAsk(MessageItemView message, bool updateList = true)
        {
            removeMessage(_user.friendsWhoAreAskingForPremium, message, updateList, "u");

			// Example: with COUNT_HELP_PREMIUM 3 and premiumRequestCount 1 the threshold is 2, so
			// from the second answered ask on every item recomputes its position.
			_countPremium++;

			//	если в сообщении еще не отображена кнопка, и кол-во запросов достигло порогового, то перепозиционирование
			if (COUNT_HELP_PREMIUM - _user.premiumRequestCount <= _countPremium)
			{
				foreach (MessageItemView elem in _messages)
				{
					//	обновление координаты по Y
					elem.updatePosition();
				}
			}
        }

        /// <summary>
        /// Copies the list into a JSON array and round-trips it through JSON text, giving a new
        /// object rather than the user's list, then sends it under key pair in section a.
        /// </summary>
        private void updateAinLocalAI(List<JsonData> value, string pair)
        {
            Dictionary<string, object> tempDict = new Dictionary<string, object>();

            JsonData tempJD = new JsonData();
            tempJD.SetJsonType(JsonType.Array);

            for (int i = 0; i < value.Count; i++)
            {
                tempJD.Add(value[i]);
            }

            string tempStr = externalLib.Json.ToJson(tempJD);
            JsonData tempObject = externalLib.Json.ToObject(tempStr);

            tempDict.Add(pair, tempObject);
            LocalDataManager.asyncDataUpdate("a", pair, tempDict);            
        }

        private void deleteUnlocksHelpers(MessageItemView message, bool updateList = true)
        {
            try {
                // Failures here are only logged, so the slot filling below still runs.
                _unlocksAll.checkDataOpensUnlock(Game.instance.user.maxOpenLevelId, _unlocksAll.activedUnlock.id);
			} catch {
                _log.logWarning("MessageWindow.deleteUnlocksHelpers first try catch");
            }

			for (int i = 0; i < _user.unlocks.Length; i++)
			{
				// Each unlock is a JSON object whose values are read as arrays of helper slots.
				JsonData item = _user.unlocks[i];

				System.Collections.ICollection keys = ((System.Collections.IDictionary)item).Keys;

				foreach (string key in keys)
				{
					JsonData values = item[key];
					JsonData[] valueArr = JsonDataAdapter.toArray(values);
					for (int j = 0; j < valueArr.Length; j++)
					{
						JsonData value = valueArr[j];
						// A "0" entry marks a free helper slot. Only the first free slot over all
						// unlocks is filled with this friend's id, as the server's record does.
						if(value.ToString() == "0")
						{
                            _user.unlocks[i][key][j] = message.id;
                            Game.instance.user.updateLocalData(message.id);

                            _unlocksAll.updateAvatar(i);
							goto filled;
						}
					}
				}
            }
            filled:

            bool isOpend = false;
            // isOpend stays false if checkBtnBlocked throws, and the message is then kept; it is
            // removed only when the active unlock's check returns true.
            try
            {
                isOpend = _unlocksAll.checkBtnBlocked(Game.instance.user.unlocks[_unlocksAll.activedUnlock.id]);
                openWay(isOpend, Game.instance.user.maxOpenLevelId);
            }
            catch
            {
                _log.logWarning("MessageWindow.deleteUnlocksHelpers second try catch");
            }

			if (isOpend)
            {
                removeMessage(Game.instance.user.unlocksHelpers, message, updateList);
            }
        }

        /// <summary>
        /// Does nothing when value is true. Otherwise it closes this window with the level id and,
        /// unless the window was opened from the stack, opens the unlock and sends a
        /// Location_unlock event with that id.
        /// </summary>
        private void openWay(bool value, int idLevel)
        {
            if (value)
            {
                return;
            }

            closePressed(idLevel);

            bool isFromStack = _presenter.model.isFromStack;

            if (isFromStack)
            {
                return;
            }

            _user.openUnlock();
            
            var analyticsData = new DevToDev.CustomEventParams();
            analyticsData.AddParam("Location_id", idLevel);

            analytics.DevToDevController.instance.customEvent("Location_unlock", analyticsData);
        }

        //	gifts
        private void deleteMessage(MessageItemView message, bool updateList = true)
        {
			// Gifts credit their count by the XML type: gold, 999 for energy, or money, both on
			// the user model and on the local server user; any other type credits nothing but is
			// still removed.
			JsonData itemToRemove = new JsonData();
            int count = XmlDataAdapter.attrAsInt(message.xml, "count");

            switch (XmlDataAdapter.attrAsString(message.xml, "type"))
            {
                case "gold":
                    _user.gold = _user.gold + count;
                    LocalServer.instance.user.addGold(count);
                    break;

                case "999":
                    _user.energy = _user.energy + count;
                    LocalServer.instance.user.addEnergy(count);
                    break;

                case "money":                    
                    _user.money = _user.money + count;
                    LocalServer.instance.user.addMoney(count);
                    break;
            }

            List<JsonData> giftList = _user.gifts;
            foreach (JsonData elem in giftList)
            {
                // Gifts are matched by their k key, not by id.
                if ((string)elem["k"] == message.key)
                {
                    itemToRemove = elem;
                    break;
                }
            }
            _user.gifts.Remove(itemToRemove);

			// The gifts list is saved right after the removal, before the item is destroyed.
			updateServerData();

			_messages.Remove(message);
            Destroy(message.gameObject);
            _user.updateMessages();
            if (updateList)
            {
                updateMessages();
                _messagesCount = _messages.Count;
            }           
        }

        /// <summary>
        /// Sends a JSON round-tripped copy of the whole remaining gifts list under key g with an
        /// empty section, and logs it.
        /// </summary>
        private void updateServerData()
        {
            Dictionary<string, object> jsDict = new Dictionary<string, object>();

            JsonData giftData = new JsonData();
            giftData.SetJsonType(JsonType.Array);

            for (int i = 0; i < _user.gifts.Count; i++)
            {
                giftData.Add(_user.gifts[i]);
            }

            string giftStr = externalLib.Json.ToJson(giftData);
            JsonData giftObject = externalLib.Json.ToObject(giftStr);

            jsDict.Add("g", giftObject);
			Debug.Log("GIFTS_UPDATE: " + externalLib.Json.ToJson(jsDict));
			LocalDataManager.asyncDataUpdate(string.Empty, "g", jsDict);
        }

        private void updateMessages()
        {
            _emptyDescription.gameObject.SetActive(_messagesCount <= 0);
        }

        public void OnDestroy()
        {
            // Undoes the MessageItemView binding added in Start.
            _container.Unbind<MessageItemView>();
        }

        public void scrollUpPressed()
        {
            // Both buttons hide during the tween; pressButtonsShow restores them when it ends.
            _scrollUpButton.gameObject.SetActive(false);
            _scrollDownButton.gameObject.SetActive(false);

            // Moves one page of three items back, clamped at the start position. Example: item
            // height 130, y 500 and start 0 give 110; y 300 gives -90, clamped to 0.
            float newPosition = (_messagesScrollContent.transform.localPosition.y - _messageItemHeight * COUNT_MESSAGES_PER_WINDOW);

            if (newPosition < _scrollContentStartPosition)
            {
                newPosition = _scrollContentStartPosition;
            }

            TweenScroll(_messagesScrollContent, newPosition);
        }

        public void scrollDownPressed()
        {
            _scrollUpButton.gameObject.SetActive(false);
            _scrollDownButton.gameObject.SetActive(false);

            float newPosition = (_messagesScrollContent.transform.localPosition.y + _messageItemHeight * COUNT_MESSAGES_PER_WINDOW);

            // If the page would pass the content height less one item, the target becomes the
            // content height minus the start position.
            if (newPosition > _messagesScrollContent.transform.GetComponent<RectTransform>().sizeDelta.y - _messageItemHeight)
            {
                newPosition = _messagesScrollContent.transform.GetComponent<RectTransform>().sizeDelta.y - _scrollContentStartPosition;
            }

            TweenScroll(_messagesScrollContent, newPosition);
        }

        public void allPressed()
        {
            _presenter.closePressed(0);
        }

        private void pressButtonsShow()
        {
            // Up shows while y is above the start Y; down shows while the absolute value of y plus
            // one item height is less than the content height less one item.
            float curPosition = Mathf.Abs(_messagesScrollContent.transform.localPosition.y + _messageItemHeight);

            _scrollUpButton.gameObject.SetActive(_messagesScrollContent.transform.localPosition.y > _scrollContentStartPosition);
            _scrollDownButton.gameObject.SetActive(curPosition < _messagesScrollContent.transform.GetComponent<RectTransform>().sizeDelta.y - _messageItemHeight);
        }

        private void TweenScroll(GameObject scrollContent, float newY)
        {
            Vector2 oldPosition = scrollContent.transform.localPosition;
            Vector2 newPosition = new Vector2(oldPosition.x, newY);

            // Tweens localPosition over 0.5 seconds with quadratic ease-out and re-evaluates the
            // scroll buttons only when it completes.
            DigitalRuby.Tween.GameObjectTweenExtensions.Tween(scrollContent.gameObject, "MoveScroll", oldPosition, newPosition, 0.5f, 
                DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseOut, t =>
            {
                scrollContent.transform.localPosition = t.CurrentValue;
            }, t => 
            {
                pressButtonsShow();
            });
        }
    }
}
