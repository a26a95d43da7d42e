/*
 * Start screen view: shows the start and login buttons and the first-login reward, and forwards
 * clicks to the presenter. _isLoggedIn, set by UpdateFBLogButtonState, decides whether the login
 * button logs in or out. init must run before Start, which reads the presenter's model.
 */
using app;
using Engine;
using Engine.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Kitchen {
	// View implementation
	public class StartScreenView: MonoBehaviour, IWindowView {
		[Inject]
		private readonly IUIManager		_uiManager;
		[Inject] 
		private readonly ILibrary 		_library;
		[Inject] 
		private readonly ILanguageSource _languageSource;

		public Button StartGameButton;
		public Button LoginButton;

		[SerializeField]
		private Animator _screenAnimator;
		public GameObject	RewardHolder;
		public Image		Reward;
		public Text			RewardTxt;
		
		// custom presenter for the window logic
		private 	IStartScreenPresenter	_presenter	= null;
		
		private 	bool					_isLoggedIn = false;
		
		public GameObject getGameObject(){ return this.gameObject; }

		public void init(IWindowPresenter presenter) {
			_presenter = (StartScreenPresenter)presenter;
		}

		public void StartGame() {
			_presenter.StartGame();
		}

		/// <summary>
		/// Offline, only the no-connection window is shown; otherwise automatic login is turned off
		/// before the toggle.
		/// </summary>
		public void ToggleLogInLogOut() {
			if (!Game.instance.isOnline){
				_uiManager.showWindow(typeof(NoConnectionWindow));
				return;
			}
			Game.instance.AutoFBLogin = false;
			
			if (_isLoggedIn) {
				_presenter.LogOut();
			} else {
				_presenter.LogIn();
			}
		}

		public void ToggleButtonsInteractability(bool value) {
			StartGameButton.interactable = LoginButton.interactable = value;
			// Reward visibility is refreshed along with the buttons.
			RewardHolder.SetActive(Game.instance.user.isFbRewardCanBeReceived);
		}

		public void UpdateFBLogButtonState(bool isLoggedIn) {
			_isLoggedIn = isLoggedIn;

			ToggleButtonsInteractability(true);
		}

	    private void setFBFirstLoginRewardIcon()
	    {
		    // The reward comes from the device/firstLogin node of the game XML; a count of 5 shows
		    // as "x5".
		    SavePanelData rewardData = RewardCalculation.CalculateReward(Game.instance.gameXML["device"]["firstLogin"],_library);
		    Reward.sprite = rewardData.rewardSprite;
		    RewardTxt.text = "x" + rewardData.rewardCount;
	    }

	    void onFlashVarsUpdateHandler(string type, object arg2, object arg3)
	    {
		    if (type != "flashVarsUpdated") return;
		    RewardHolder.SetActive(Game.instance.user.isFbRewardCanBeReceived);
	    }

		/// <summary>
		/// Languages other than ru and en leave the animator's lang value unchanged.
		/// </summary>
		void setLabelLanguage(){

			switch(_languageSource.activeLanguage){
				case "ru":
					_screenAnimator.SetInteger("lang", 0);
				break;
				case "en":
					_screenAnimator.SetInteger("lang", 1);
				break;
			}
			
		}

		// Use this for initialization
		void Start () {
			// The subscription to Game.instance.OnChanged is removed in OnDestroy; the final
			// IsLoggedIn call refreshes the model's label.
			setFBFirstLoginRewardIcon();
			UpdateFBLogButtonState(_presenter.model.IsLoggedIn());
			Game.instance.OnChanged += onFlashVarsUpdateHandler;
			utils.ReScaler.Fit(gameObject, 1477f, 682f, true); 
			setLabelLanguage();

			_presenter.IsLoggedIn();
		}

	    private void OnDestroy()
	    {
		    Game.instance.OnChanged -= onFlashVarsUpdateHandler;
	    }
	}
}
