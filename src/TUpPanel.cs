/*
 * Runs the top HUD panel: the gold, money and key counters, energy, the message badge, and entry
 * points for offers, lottery, bank and map scrolling. Start hides both offer buttons, refreshes
 * the texts and checks each feature. It then subscribes to user data changes, social login and
 * logout, and progress sync updates. OnDestroy removes the same handlers and clears the static
 * instance. The button handlers open windows through the UI manager; the two bank buttons first
 * pass through an online check.
 */
using UnityEngine;
using System.Collections;
using Engine.Localization;
using Engine;
using Engine.Time;
using System;
using System.Collections.Generic;
using System.Xml;
using utils;
using Models;
using Zenject;
using UnityEngine.UI;
using mapLib;
using app;
using ui;


public class TUpPanel : MonoBehaviour, IObservable
{
    public static TUpPanel instance;
	[Inject]
	private ILog _log;
	[Inject]
	private readonly IUIManager _uiManager;
	[Inject]
	private readonly Net.IServerFacade _serverFacade;
	[Inject]
	private readonly ILanguageSource _languageSource;
	[Inject]
	private readonly ILocalization _localization;
	[Inject]
	private DiContainer _container;
	[Inject]
	private readonly Social.ISocialManager _socialManager;
	[Inject]
	private readonly TSounds _tSounds;
	[Inject]
	private readonly OfferLoader _offerLoader;
	[Inject]
	private readonly IMUser _user;
	
	[SerializeField]
	private Button _btGold;
	[SerializeField]
	private Button _btMoney;
	[SerializeField]
	private Button _btKeys;
	[SerializeField]
	private Button _btMessages;
	
	[SerializeField]
	private Button _btSettings;
	
	[SerializeField]
	private GameObject _messagesCountPanel;
	[SerializeField]
	private Text _messagesCountText;
	
	[SerializeField]
	private Text _goldCountText;
	[SerializeField]
	private Text _moneyCountText;
	[SerializeField]
	private Text _keysCountText;
	[SerializeField]
	private TEnergy _energyPanel;
	
	[SerializeField]
	private GameObject _iconBadge;
	public GameObject iconBadge
	{
		get {
			return _iconBadge;
		}
	}
	
	[SerializeField]
	private TStartOffer _btOffer;
	[SerializeField]
	private TDynamicOffer _dynamicOffer;

	[SerializeField]
	private Button _mapScroller;
	
	public Action<string, object, object> OnChanged {get; set;}

    private void Start()
    {
        instance = this;

		// Both offer buttons start hidden. checkMapScroller later reads _btOffer's active state,
		// so startOffer must run before it.
		_btOffer.gameObject.SetActive(false);
		_dynamicOffer.gameObject.SetActive(false);
		
		updateTexts();
        startOffer();
        startDynamicOffer();
        startLottery();
        checkBuyAgain();
        checkMapScroller();
        
        updateMessage();
        checkBankNPay();

		// Three of these events are static and hold their handlers beyond this object's lifetime,
		// so each subscription here is matched in OnDestroy.
		app.Game.instance.user.OnChanged += onUserDataChange;
		
		Social.SocialManager.OnLogin += onSocialLogin;
		Social.SocialManager.OnLogout += onSocialLogout;
		Server.SyncProgressManager.onProgressUiUpdate += onProgressUiUpdate;
    }

	private void onProgressUiUpdate(Server.ProgressUpdateType type)
	{
		// Only TopPanel updates refresh the counters; every other progress type is ignored.
		if (type != Server.ProgressUpdateType.TopPanel)
		{
			return;
		}
		updateTexts();
	}

	private void onSocialLogin()
	{
		updateMessage();
		ui.TTournamentLobby.instance.init();
	}
    
    private void onSocialLogout()
    {
        updateMessage();
        if (Kitchen.BankNPayIcon.instance != null)
        {
        	Kitchen.BankNPayIcon.instance.destroy();
        }
        if (Kitchen.LotteryIcon.instance != null)
        {
        	Kitchen.LotteryIcon.instance.free();
        }
    }
	
	
	private void onUserDataChange(string field, object o, object arg3)
	{
		// Message events refresh both the badge and the counters. "userUpdated" re-runs the offer,
		// bank and lottery checks. Any other field name is ignored.
		switch(field)
		{
			case "notifyMessages":
			case "updateMessagesCount":
				updateMessage();
				updateTexts();
				break;
			
			case "userUpdated":
				startOffer();
				startDynamicOffer();
				checkBankNPay();
				startLottery();
				break;
		}
	}
    
    public void goldBankPressed()
    {
        // The bank window opens inside the OnlineChecker callback; the two bank handlers differ
        // only in the boolean passed.
        OnlineChecker.checkOnline(delegate (){
	        Kitchen.BankModel.show(true, _uiManager, -1, _serverFacade);
	   	}, true);
    }
    
    public void moneyBankPressed()
    {
        OnlineChecker.checkOnline(delegate() {
			Kitchen.BankModel.show(false, _uiManager, -1, _serverFacade);
		}, true);
    }
	
	public void buyEnergyPressed()
	{
		_uiManager.showWindow( typeof( Kitchen.TBuyEnergy ) );
	}
	
	public void buyKeysPressed()
	{
		// Looks up a fixed item id in the game XML, wraps it as "pack" ItemData, and hands it to a
		// Buy command resolved from the container.
		XmlNode itemXML = Game.instance.gameXML.getItem(int.Parse("900"));
		itemsLib.ItemData item = new itemsLib.ItemData(itemXML, _localization, "pack"); 
		
		buy.Buy buyCommand = _container.Resolve<buy.Buy>();
		buyCommand.item(item);
	}
	
	public void messagesPressed()
	{
		_uiManager.showWindow( typeof( Kitchen.MessageWindow ) );
	}
	
	
	public void settingsPressed()
	{
		showSettingsWindow();
	}

	private void showSettingsWindow()
	{
		_uiManager.showWindow( typeof( Kitchen.SettingsWindow ) );
	}

	private void showChooseLangWindow()
	{
		_log.logFormat("[TUpPanel] showChooseLangWindow");
	}

	public void updateTexts()
	{
		_goldCountText.text = Game.instance.user.gold.ToString();
		_moneyCountText.text = Game.instance.user.money.ToString();
		_keysCountText.text = Game.instance.user.starKeys.ToString();
		
		_energyPanel.updateUnlimitedEnergy();
		_energyPanel.update();
	}
	
	private void updateMessage()
	{
		int countMessages = Game.instance.user.countMessages;
		
		_messagesCountText.text = countMessages.ToString();
		// The badge is shown only when the count is above zero and the player is logged in, so
		// logging out hides it even when messages remain.
		_messagesCountPanel.gameObject.SetActive(countMessages > 0 && _socialManager.isLoggedIn);
	}
	
	
	
	
	
	/* KITCHEN */
	
	private void startLottery()
	{
		// The lottery icon is initialized only when a lottery model exists, its seconds are
		// positive, it is not completed, and the player is logged in.
		if(app.Game.instance.user.lotteryModel != null && app.Game.instance.user.lotteryModel.seconds > 0 && !app.Game.instance.user.lotteryModel.completed()   && _socialManager.isLoggedIn)
		{
			Kitchen.LotteryIcon.instance.initialize();
		}
	}
	
	public void checkBuyAgain()
	{
		if(Kitchen.TOfferBuyAgain.instance.active && Game.instance.isOnline)
		{
			Kitchen.TOfferBuyAgain.instance.show();
		}
	}
	public void checkBankNPay()
	{
		if(_socialManager.isLoggedIn && Game.instance.user.nPayOfferModel.active())
		{
			Kitchen.BankNPayIcon.instance.initialize(_languageSource);
		}
	}
	
	public void startOffer()
	{
		// Key "1004" shows the start offer only when startLvlOffer has "i" and PlayerPrefs "1004"
		// is 0, which GetInt also returns when the pref is absent. The first "1008" or "1016" key
		// hides the current start offer, shows this key's offer if it is active, and ends the
		// scan. Other keys are skipped.
		if(Game.instance.user.activeActionsList.Count > 0)
		{
		    IDictionary actions = (IDictionary)Game.instance.user.activeActionsList;
            ICollection keys = actions.Keys;
	            
            foreach(string key in keys)
            {
            	if(key == "1004" && Game.instance.user.startLvlOffer != null && Game.instance.user.startLvlOffer.hasOwnProperty("i") && PlayerPrefs.GetInt("1004") == 0)
                {
                    _btOffer.initStartOffer(key);
                }
                else if(key == "1008" || key == "1016")
                {
                    if (TStartOffer.instance)
						TStartOffer.instance.hide();
					
					if (Game.instance.user.isOneTimeOfferActive(key)) 
					{
						_btOffer.initStartOffer(key);
					}
                    
					return;
                }
			}
		}
	}
	
	public void startDynamicOffer()
	{
		_dynamicOffer.initDynamicOffer();
	}
	
	public void checkMapScroller()
	{
		// Example: with the offer button hidden and unlockCount 1, the scroller shows; an active
		// offer button hides it whatever the count.
		_mapScroller.gameObject.SetActive(!_btOffer.gameObject.activeSelf && Game.instance.user.unlockCount >= 1);
	}
	
	public void showMapScrollingWindow()
	{
		_uiManager.showWindow( typeof( Kitchen.TMapScrolling ) );
	}
	
	public void OnEnterFrameHandler(string labelFrame)
	{
		// Frame labels from an animation switch the scroller's interactability; any other label
		// does nothing.
		switch (labelFrame)
        {
        	case "map_button_hide":
        	{
	        	_mapScroller.interactable = false;
				break;
        	}
			
			case "map_button_show":
        	{
	        	_mapScroller.interactable = true;
				break;
        	}
		}
	}

	
    private void OnDestroy()
    {if (app.Game.instance != null)
		app.Game.instance.user.OnChanged -= onUserDataChange;
		
        Social.SocialManager.OnLogin -= onSocialLogin;
		Social.SocialManager.OnLogout -= onSocialLogout;
		Server.SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;

		instance = null;
    }

}
