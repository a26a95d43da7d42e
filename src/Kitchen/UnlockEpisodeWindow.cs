/*
 * Runs the window that blocks an episode until the friend slots are filled. The view reads id and
 * idLevel from the model and picks one of two text sets, depending on whether an unlock is active
 * for the highest open level. It shows either the ask-friends button or the connect button,
 * depending on login, and fills each slot from the user's unlock JSON. When a slot is clicked, the
 * view refreshes avatars. It then either rebuilds the slots or opens the unlock, sets the start
 * level and closes. FriendSlotView downloads one avatar image.
 */
using UnityEngine;
using System;
using Engine;
using Engine.Localization;
using Zenject;
using Models;
using UnityEngine.UI;

using mapLib;
using app;

using System.Collections;
using System.Collections.Generic;
using LitJson;
using Social;
using utils;

namespace Kitchen 
{
	public class FriendSlotView : MonoBehaviour
    {
    	public Text costText;
        public RawImage avatarRawImage;
        public Button challengeButton;
        public string avatarUrl;
        
        private const int COST_POSITION = 5;

        private Button btBuyPosition;

        private int _position;
		
        private UnlockEpisodePresenter _presenter;

        [Inject]
        private ILog _log;

        /// <summary>
        /// Runs as a coroutine: the image stays hidden until the download yields, and a null or
        /// empty URL leaves it hidden.
        /// </summary>
        private IEnumerator Start()
        {
            avatarRawImage.enabled = false;

            if ((avatarUrl == null) || (avatarUrl == string.Empty))
                yield break;

        	WWW www = new WWW(avatarUrl);
        	
            yield return www;

            avatarRawImage.texture = www.texture;
            avatarRawImage.enabled = true;
        }
    	
    	public void askButtonPressed()
    	{
    		_log.logFormat("[FriendSlotView.askButtonPressed] Клик по кнопке - Попросить друга.");
    	}
    }
    
    
	public class UnlockEpisodeView : MonoBehaviour, IWindowView 
	{
		[Inject]
		private ILog _log;
		
		[Inject]
		private ILocalization _localization;
		
		[Inject]
        private IUnlocksAll _unlocksAll;
		
		[Inject]
		private readonly IUIManager _uiManager;
		
		[Inject]
		private readonly ISocialManager _socManager;
		
		[SerializeField]
		private Text _askFriendsButtonText;
		[SerializeField]
		private Text _titleText;
		[SerializeField]
		private Text _descriptionText;
		[SerializeField]
		private Text _inviteFriendsText;
		[SerializeField]
		private Text _personTipText;
		[SerializeField]
		private Button _askFriendsButton;
		[SerializeField]
		private Button _connectFbButton;

        public GameObject[] friendSlots;
		
		
		
		public GameObject chiefPerson;
		public GameObject hireBtn;
		
		private UnlockEpisodePresenter _presenter;
		
		/* Класс для передачи данных в окно (id кнопки и id уровня).*/
		private UnlockEpisodeModel _model;


		public virtual GameObject getGameObject() 
		{
			return gameObject;
		}

		public virtual void init(IWindowPresenter presenter) 
		{
			_presenter = (UnlockEpisodePresenter)presenter;
		}
		
		
		private void Start() 
		{
			// Needs init to have run first so that _presenter is set. The cast fails for any model
			// that is not an UnlockEpisodeModel.
			_model = (UnlockEpisodeModel)_presenter.model;
			
			// The "ask" texts are used only when an unlock is active and this window is for the
			// highest open level; every other case gets the "open" texts.
			if (_unlocksAll.activedUnlock != null && _model.idLevel == Game.instance.user.maxOpenLevelId)
			{
				_askFriendsButtonText.text = _localization["BUTTON_ASK_PRODUCTS"];
                _titleText.text = _localization["POST_OPEN_WINDOW_TITLE"];
                _descriptionText.text = _localization[ "UNLOCK_DESRIPTION" ];
                _inviteFriendsText.text = _localization["UNLOCK_INVITE_FRIENDS"];
			}
			else
			{
				_askFriendsButtonText.text = _localization["NEXT"];
				_titleText.text = _localization["ROADBLOCK_WINDOW_TITLE"];
                _descriptionText.text = _localization[ "UNLOCK_OPEN_DESRIPTION" ];
                _inviteFriendsText.text = _localization["UNLOCK_OPEN_INVITE_FRIENDS"];
            }
			
			setPanelStatus();
			createThreeSlotsForFriends();
		}

		private void setPanelStatus()
		{
			// The login state picks the tip text and which button is shown. fbConnectCallback
			// re-runs this after a login attempt.
			_personTipText.text = _socManager.isLoggedIn ? _localization["UNLOCK_DESRIPTION"] : _localization["UNLOCK_FB_TIP"];

			_askFriendsButton.gameObject.SetActive(_socManager.isLoggedIn);
			_connectFbButton.gameObject.SetActive(!_socManager.isLoggedIn);
		}

		private void createThreeSlotsForFriends()
		{
			// Has _unlocksAll check the unlock data for this level and unlock id before the slots
			// read Game.instance.user.unlocks[_model.id].
			_unlocksAll.checkDataOpensUnlock(_model.idLevel, _model.id);
			
			// friendSlots needs at least COUNT_NEED_FRIEND (3) entries, each carrying a
			// OneSlotForFriendView.
			for (int i = 0; i < UnlockEpisodeModel.COUNT_NEED_FRIEND; i++)
			{
				OneSlotForFriendView slot = friendSlots[i].transform.GetComponent<OneSlotForFriendView>();
				slot.createOneBlockForFriend(friendSlots[i].gameObject,
					i, 
					checkBlocksOccupancy(Game.instance.user.unlocks[_model.id], i));
				
				// Removing the handler before adding it keeps a rebuild from subscribing
				// updateThreeSlots twice on the same slot.
				slot.OnClick -= updateThreeSlots;
				slot.OnClick += updateThreeSlots;
			}
		}

		private void updateThreeSlots()
		{
			_unlocksAll.updateAvatar(_model.id);
			// If checkBtnBlocked returns true, the slots are rebuilt. If it returns false, the
			// unlock is opened and the window hides.
			checkOpenWay(_unlocksAll.checkBtnBlocked(Game.instance.user.unlocks[_model.id]));
		}

		private void checkOpenWay(bool value)
		{
			if (value)
			{
				createThreeSlotsForFriends();
			}
			else
			{
				Game.instance.user.openUnlock();

				// TMap.startLevel is set only when neither the kitchen path nor the clients path
				// is the lite one.
				if (AdditionalInfo.currentKitchenPath != AdditionalInfo.liteKitchenPath && AdditionalInfo.currentClientsPath != AdditionalInfo.liteClientsPath)
				{
					TMap.startLevel = _model.idLevel;
				}
				
				hide();
			}
		}
		
		public void hide()
		{
			_presenter.close();
		}
		
		/// <summary>
		/// Returns the entry at index value2 from the lists in the unlock JSON. If several lists
		/// are long enough, the last key enumerated wins; if none is, the result is an empty
		/// string. Example: {"a":[x,y],"b":[z]} with value2 0 gives z when "b" comes last, and with
		/// value2 1 gives y.
		/// </summary>
		private string checkBlocksOccupancy(JsonData value, int value2)
		{
			string frendId = string.Empty;
			IDictionary positions = (IDictionary)value;
            ICollection keys = positions.Keys;
		    foreach(string key in keys)
		    {
		    	IList slots = (IList)positions[key];

        		for (int i = 0; i < slots.Count; i++)
        		{
        			if (i == value2)
        			{
	        			//Проверка не находим какой id занимает слот.
	        			frendId = value[key][i].ToString();
        			}
    			}
            }
		    
		    return frendId;
		}
		
		public void askFriend()
		{	
			if(_unlocksAll.activedUnlock != null && _model.idLevel == Game.instance.user.maxOpenLevelId)
			{
				// The friends list opens only in the active-unlock case; the window hides either
				// way.
				_uiManager.showWindow(typeof(TAllFriendsListWindow)).setData("unlock",string.Empty);
			}
			
			hide();
		}
		
		public void connectFb()
		{
			_socManager.login(fbConnectCallback);
		}

		private void fbConnectCallback(bool b)
		{
			setPanelStatus();
		}
		
		public void closeWindow()
		{
			_presenter.close();
		}
	}

	public class UnlockEpisodeModel : IUnlockEpisodeModel 
	{
		public bool isShowComplete = false;

		# region IObservable implementation

		public System.Action<string, object, object> OnChanged { get; set; }

		#endregion
		private readonly IUIManager _uiManager;
		
		/// <summary>
		/// Number of friend slots the view builds.
		/// </summary>
		public const int COUNT_NEED_FRIEND = 3;

		public UnlockEpisodeModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		private int _id;
		
		public int id
		{
			get { return _id; }
			set { _id = value; }
		}
		
		private int _idLevel;
		
		public int idLevel
		{
			get { return _idLevel; }
			set { _idLevel = value; }
		}

		public void init()
		{
			// While subscribed, any OnChanged invocation closes the window with _id as the result;
			// destroy removes the handler.
			OnChanged += reloadWindow;
		}
		
		private void reloadWindow(string type, object arg2, object arg3)
		{
			_uiManager.closeWindow(this, _id);
		}
		
		public void destroy()
		{
			OnChanged -= reloadWindow;
		}
		
		public void close()
		{
			_uiManager.closeWindow(this);
		}
		
		public void setData(int id, int idLevel)
		{
			this.id = id;
			this.idLevel = idLevel;
		}
	}

	public class UnlockEpisodePresenter : IUnlockEpisodePresenter 
	{
		private IUnlockEpisodeModel _model;

		public IUnlockEpisodeModel model 
		{
			get {
				return _model;
			}
		}

		public void init(IWindowModel model, IWindowView view) 
		{
			_model = (IUnlockEpisodeModel)model;
		}

		public void destroy() 
		{
		}
		
		public void close()
		{
			_model.close();
		}
	}
}
