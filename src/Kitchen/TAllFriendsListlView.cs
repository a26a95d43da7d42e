/*
 * Friend picker view: it builds the FriendsList of app friends for the model's request type, sets
 * the title, notification text and limits per type, filters rows by a search field, and sends the
 * request. On ask, the checked friends go to the presenter, which closes the window, and a social
 * notification with their uids is sent. The callback chosen per type tells the server, records
 * whom was asked where it applies and posts an analytics event. init must run before Start, which
 * reads the presenter's model.
 */
using System.Collections.Generic;
using analytics;
using app;
using Engine;
using Engine.Localization;
using LitJson;
using Models;
using Net;
using Social;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen {

	public class TAllFriendsListlView: MonoBehaviour, IWindowView {
		private TAllFriendsListPresenter _presenter;
		private TAllFriendsListModel _model;
		
		[Inject]
		private readonly ILog _log;
		
		[Inject]
		private readonly ILocalization _localization;
		
		[Inject]
		private readonly ISocialManager _socManager;
		
		[Inject]
		private readonly IServerFacade _serverFacade;
		
		[SerializeField]
		private Text _titleText;
		
		[SerializeField]
		private Text _allText;
		
		[SerializeField]
		private Text _search;
		
		[SerializeField]
		private Text _askButtonText;
		
		[SerializeField]
		private Button _askButton;
		
		[SerializeField]
		private Toggle _checkBoxAll;
		
		public Button fbConnectButton;
		
		[SerializeField]
		private GameObject _tooltip;
		
		public GameObject allFriendsScrollContent;
		public GameObject onAppFriendsScrollContent;
		
		[SerializeField]
		FriendsList _onAppFriendItemsList;

		[SerializeField]
		private ScrollRect _onAppFriendItemsScroll;
		
		private InputTextField _inputFieldSearch;
		private FriendsList _currentFriendList;

		/// <summary>
		/// Last lowercased text applied as a filter, compared against new input in onInputName.
		/// </summary>
		private string _savedText;
		/// <summary>
		/// Localized placeholder shown in the search field while it is empty.
		/// </summary>
		private string _searchFieldEmpty;
		
		private string _requestMessage = string.Empty;
		private string _itemID;
		private object[] _sids;
		private object[] _senderID;

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (TAllFriendsListPresenter)presenter;
			// The connect button is shown only when logged out and the ask button only when logged
			// in.
			fbConnectButton.gameObject.SetActive(!_socManager.isLoggedIn);
			_askButton.gameObject.SetActive(_socManager.isLoggedIn);
		}

		private void Start() {
			_model = (TAllFriendsListModel) _presenter.model;
			_onAppFriendItemsList.init(_model.requestType, _model.friendsOnApp);
			_onAppFriendItemsList.gameObject.SetActive(true);
			_onAppFriendItemsScroll.gameObject.SetActive(true);
			_currentFriendList = _onAppFriendItemsList;
			_searchFieldEmpty = _localization["FRIENDS_SEARCH"];
			// The placeholder is given to InputTextField so a click clears it before typing.
			_inputFieldSearch = _search.GetComponent<InputTextField>();
			_inputFieldSearch.searchFieldEmpty = _searchFieldEmpty;
			_inputFieldSearch.inputField.text = _searchFieldEmpty;
			
			_allText.gameObject.SetActive(false);
			_tooltip.SetActive(false);

			// Enabled by default; the premium case can disable it.
			_askButton.interactable = true;
			switch (_model.requestType) {
				case TAllFriendsListModel.SELECT_FRIENDS:
					_titleText.text = Game.instance.getText("INVITE_TITLE");
					_requestMessage = _localization["FB_INVITE_MESSAGE"];
					_askButtonText.text = Game.instance.getText("INVITE_FRIENDS_BTN");
					break;
				case TAllFriendsListModel.UNLOCK_TYPE:
					_titleText.text = Game.instance.getText("POST_OPEN_WINDOW_TITLE");
					_requestMessage = Game.instance.getText("UNLOCK_TEXT_NOTIFICATION");
					_askButtonText.text = Game.instance.getText("BUTTON_ASK_PRODUCTS");
					break;
				case TAllFriendsListModel.ENERGY_TYPE:
					_titleText.text = Game.instance.getText("FOODSTUFF_TITLE");
					_requestMessage = Game.instance.getText("ASK_FOR_ENERGY_NOTIFICATION");
					_askButtonText.text = Game.instance.getText("BUTTON_ASK_PRODUCTS");
					break;
				case TAllFriendsListModel.PREMIUM_TYPE:
					_titleText.text = Game.instance.getText("FOODSTUFF_TITLE");
					_requestMessage = Game.instance.getText("ASK_FOR_PREMIUM_NOTIFICATION");
					_askButtonText.text = Game.instance.getText("BUTTON_ASK_PRODUCTS");
					MUser user = (MUser) Game.instance.user;
					// With asks remaining, the label shows the maximum, e.g. a max of 5 replaces
					// %COUNT% with 5, and at most haveAsksPremiumItems rows stay checked; with
					// none left, the tooltip shows and every row is locked, which needs the rows
					// built above.
					if (user.haveAsksPremiumItems > 0) {
						_allText.text  = Game.instance.getText("ASK_PREMIUM_PRODUCT_COUNT").Replace("%COUNT%", user.maxAskPremiumItems.ToString());
						_onAppFriendItemsList.maxCheckCount = user.haveAsksPremiumItems;
					}
					else {
						_tooltip.SetActive(true);
						_askButton.interactable = false;
						_allText.text = string.Empty;
						_onAppFriendItemsList.lockAll();
					}
					// The check-all box is hidden and forced off, and onCheckBoxAll then unchecks
					// every row.
					_allText.gameObject.SetActive(true);
					_checkBoxAll.gameObject.SetActive(false);
					_checkBoxAll.isOn = false;
					onCheckBoxAll();
					break;
			}
		}

		public void onInputName() {
			// A new, non-empty, non-placeholder text filters rows; otherwise every row is shown
			// again, the list object is deactivated and reactivated, and the saved filter is
			// cleared.
			string tempText = _inputFieldSearch.inputField.text.ToLower();
			if (tempText != _searchFieldEmpty.ToLower() && tempText != _savedText && tempText != string.Empty) {
				_onAppFriendItemsList.searchForNames(tempText);
				_savedText = tempText;
			}
			else {
				_onAppFriendItemsList.refillScrollList();
				_currentFriendList.gameObject.SetActive(false);
				_currentFriendList.gameObject.SetActive(true);
				_savedText = string.Empty;
			}
		}

		public void onSearchFocusOut() {
			// Saves the _search label's text, then puts the placeholder back if the input was left
			// empty.
			_savedText = _search.text;
			if (_inputFieldSearch.inputField.text == string.Empty) {
				_inputFieldSearch.inputField.text = _searchFieldEmpty;
			}
		}

		public void onCheckBoxAll() {
			_onAppFriendItemsList.checkAll(_checkBoxAll.isOn);
		}

		// UI callbacks:
		public void closePressed() {
			_presenter.closePressed();
		}

		public void askPressed() {
			// Checked rows hidden by a search are included.
			List<BaseUser> selectedFriends = _currentFriendList.getSelectedFriends();
			// The presenter closes the window only when something is chosen, but the notification
			// below is sent even with an empty id array.
			if (selectedFriends.Count > 0) {
				_presenter.askPressed(selectedFriends);
			}
			
			string[] fbArray = new string[selectedFriends.Count];
			for (int i = 0; i < selectedFriends.Count; i++) {
				fbArray[i] = selectedFriends[i].uid;
			}
			
			// Each request type gets its own callback; SELECT_ONE has no case, so nothing is sent
			// for it.
			switch (_model.requestType) {
				case TAllFriendsListModel.UNLOCK_TYPE:
					_socManager.socialNetwork.sendNotification(string.Empty, _requestMessage, fbArray, string.Empty, notificationHandler);
					break;
				
				case TAllFriendsListModel.ENERGY_TYPE:
					_socManager.socialNetwork.sendNotification(string.Empty, _requestMessage, fbArray, string.Empty, energyNotificationHandler);
					break;

				case TAllFriendsListModel.PREMIUM_TYPE:
					_socManager.socialNetwork.sendNotification(string.Empty, _requestMessage, fbArray, string.Empty, premiumNotificationHandler);
					break;
					
				case TAllFriendsListModel.SELECT_FRIENDS:
					_socManager.socialNetwork.sendNotification(string.Empty, _requestMessage, fbArray, string.Empty, selectFriendsHandler);
					break;
			}
		}
		
		private void selectFriendsHandler(string s, string[] ids) {
			if (ids != null && ids.Length > 0) {
				// OK pressed
			}
		}

		/// <summary>
		/// The analytics event is posted whether or not any friend was notified.
		/// </summary>
		private void premiumNotificationHandler(string s, string[] ids) {
			if (ids != null && ids.Length > 0) {
				// Ids are joined by commas, so ["1","2"] gives "1,2", which is both sent and
				// stored as one entry in friendsWhomISentPremiumRequest.
				string friendString = string.Join(",", ids);
				_serverFacade.premiumRequest(askPremiumCompleted, null, friendString, _model.itemID);
				Game.instance.user.friendsWhomISentPremiumRequest.Add(friendString);
			}
			
			/*analytics for requests*/
			DevToDevController.postEvent("typeFbPost11");
		}
		
		private void askPremiumCompleted(object o) {
			// A response that is not JsonData is ignored.
			JsonData data = o as JsonData;
			if (data != null && data.hasOwnProperty("mai")) {
				Game.instance.user.maxAskPremiumItems = (int)data["mai"];
			}
			// Only a status of 1 with ai updates usage: mai 5 and ai 3 leave haveAsksPremiumItems
			// at 2.
			if (data != null && data.hasOwnProperty("status") && (int)data["status"] == 1 && data.hasOwnProperty("ai")) {
				Game.instance.user.currentAskPremiumItems = (int)data["ai"];
				Game.instance.user.haveAsksPremiumItems = Game.instance.user.maxAskPremiumItems - Game.instance.user.currentAskPremiumItems;
			}
		}

		/// <summary>
		/// Same as the premium handler except the server call gets no callbacks or item id.
		/// </summary>
		private void energyNotificationHandler(string s, string[] ids) {
			if (ids != null && ids.Length > 0) {
				string friendString = string.Join(",", ids);
				_serverFacade.energySend(null, null, friendString);
				Game.instance.user.friendsWhomISentEnergyRequest.Add(friendString);
			}
			
			/*analytics for requests*/
			DevToDevController.postEvent("typeFbPost12");

		}

		/// <summary>
		/// Unlock requests are sent to the server but, unlike energy and premium ones, not recorded
		/// locally.
		/// </summary>
		private void notificationHandler(string s, string[] ids) {
			if (ids != null && ids.Length > 0) {
				string friendString = string.Join(",", ids);
				_serverFacade.unlockSend(null, null, friendString);
			}

			/*analytics for requests*/
			DevToDevController.postEvent("typeFbPost13");
		}
	}
}
