using System;
using System.Collections;
using System.Collections.Generic;
using Engine.Guid;
using Engine.Time;
using LitJson;
using UnityEngine;
using Net;
using Server;
using Engine;
using utils;
using Xmls;
using Zenject;

namespace advertising {
    public class MonetizedAdsController : MonoBehaviour {
        private enum AdType {
            VIDEO = 0,
            INCENTIVIZED = 1,
            OFFER_WALL = 2
        }

        [Inject] private readonly AdvertismentXmlWrapper _advertismentXml;
        [Inject] private readonly ITime _time;
        [Inject] private readonly AdsViewController _adsViewController;
        [Inject] private readonly TSounds _tSounds;
        [Inject] private readonly IServerFacade _serverFacade;
        [Inject] private readonly IUserGuidProvider _guidProvider;
        [Inject] private readonly ICheckConnectionHelper _checkConnectionHelper;
        
        public static MonetizedAdsController instance;

        public event Action AvailabilityChanged;

        public event Action<bool> ProcessAdsWindow;

#region private fields
        private string userAdsID = "";

        private long cachedServerTime = -1;

        private string _lastTag = ""; //for devtodev

        private WaitForSeconds delayPeriod = new WaitForSeconds(5);

        private WaitForSeconds pingPeriod = new WaitForSeconds(15 * 60); // every 15 minutes

        private bool _offerWallRewardAvailable = false;
        private int _offerWallRewardAmount = 0;

        private bool _canPlayVideo = false;
        
        private bool _showingAdMode = false;

        private bool _sound = false;
        private bool _muzic = false;

        private bool OfferWallWasOpened {
            get {
                return PlayerPrefs.HasKey("OFFERWALL_WAS_OPENED_FLAG") && 
                        PlayerPrefs.GetInt("OFFERWALL_WAS_OPENED_FLAG") == 1;
            }
            set {
                Debug.Log("[AD] setting OFFERWALL_WAS_OPENED_FLAG " + value);
                PlayerPrefs.SetInt("OFFERWALL_WAS_OPENED_FLAG", value ? 1 : 0);
            }
        }

        private void SynqUserID() {
            if (String.IsNullOrEmpty(userAdsID))
                userAdsID = _guidProvider.getGuid();
        }

        private IEnumerator CheckUpdateLimits() {
            yield return delayPeriod;

            _checkConnectionHelper.OnChanged += InternetChanged;

            while (true) {
                SynqUserID();
                ServerTimeUpdate();
                yield return pingPeriod;
            }
        }

        private bool requesting = false;

        private void ServerTimeUpdate() {
            if (app.Game.instance.isOnline && !requesting) {
                requesting = true;
                _serverFacade.serverTimeUpdate(userAdsID, ServerTimeGot, ServerTimeGot_Error);
            }
        }

        private void ServerTimeGot(object timeData) {
            requesting = false;
            JsonData data = (JsonData)timeData;
            if (JsonDataAdapter.hasOwnProperty(data, "HTTP_SERVER_UNIXTIME")) {
                long serverTime = JsonDataAdapter.toLong(data["HTTP_SERVER_UNIXTIME"]);
                AdsHelper.CheckAndApplyTimeResetLimits(
                    serverTime,
                    _advertismentXml
                );
                cachedServerTime = serverTime;
            } else {
                if(cachedServerTime < 0)
                    cachedServerTime = TimeHelper.unixTimeStamp();
                Debug.LogError("[AD] time value not parsed " + JsonDataAdapter.hasOwnProperty(data, "HTTP_SERVER_UNIXTIME"));
            }
        }

        private void ServerTimeGot_Error(string error) {
            requesting = false;
            if(cachedServerTime < 0)
                cachedServerTime = TimeHelper.unixTimeStamp();
            Debug.LogError("[AD] time synq error" + error);
        }

        private bool oldInternetStatus = false;
        private void InternetChanged(string senderName, object sender, object online) {
            bool onlineState=(bool)online;
            if(oldInternetStatus == onlineState)
                return;
            oldInternetStatus = onlineState;
            if(onlineState)
                ServerTimeUpdate();
        }
#endregion

#region Monobehaviour routine
        // invoked on object creation ... at start of scene
        void Start () {
            _advertismentXml.load();
            StartCoroutine(CheckUpdateLimits());
            Debug.Log("[AD] start initialization");

            instance = this;

            Debug.Log("[AD] unity-script: MyAppStart Start called");

            //set Callback Handlers
            IronSourceConfig.Instance.setClientSideCallbacks(true);
            userAdsID = IronSource.Agent.getAdvertiserId();
            Debug.Log("[AD] unity-script: IronSource.Agent.getAdvertiserId : " + userAdsID);

            Debug.Log("[AD] unity-script: IronSource.Agent.validateIntegration");
            IronSource.Agent.validateIntegration();

            //rewarded video callback
            IronSourceEvents.onRewardedVideoAdOpenedEvent +=                        RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent +=                        RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent +=             RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent +=                       RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent +=                         RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent +=                      RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent +=                    RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent +=                       RewardedVideoAdClickedEvent;

            //offerwall callbacks
            IronSourceEvents.onOfferwallClosedEvent +=                              OfferwallClosedEvent;
            IronSourceEvents.onOfferwallOpenedEvent +=                              OfferwallOpenedEvent;
            IronSourceEvents.onOfferwallShowFailedEvent +=                          OfferwallShowFailedEvent;
            IronSourceEvents.onOfferwallAdCreditedEvent +=                          OfferwallAdCreditedEvent;
            IronSourceEvents.onGetOfferwallCreditsFailedEvent +=                    GetOfferwallCreditsFailedEvent;
            IronSourceEvents.onOfferwallAvailableEvent +=                           OfferwallAvailableEvent;

            app.Game.instance.OnChanged += onGameEventsHandler;

            Debug.Log("[AD] unity-script: unity version" + IronSource.unityVersion());
            Debug.Log("[AD] unity-script: IronSource.Agent.init");
            IronSource.Agent.init ("YOUR_IRONSOURCE_APP_KEY");
        }
#endregion

#region callbacks for ads
        //Invoked when there is a change in the ad availability status.
        //@param - available - value will change to true when rewarded videos are available. 
        //You can then show the video by calling showRewardedVideo().
        //Value will change to false when no videos are available.
        void RewardedVideoAvailabilityChangedEvent(bool canShowAd) {
            //Change the in-app 'Traffic Driver' state according to availability.
            Debug.Log("[AD] unity-script: I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);
            _canPlayVideo = canShowAd;
            AvailabilityChanged.safeCall();
        }

        //Invoked when the Rewarded Video ad view has opened.
        //Your activity will lose focus.
        void RewardedVideoAdOpenedEvent() {
            DevToDevSendAdsProcess(_lastTag, true);
            SettupShowingAds();
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] unity-script: I got RewardedVideoAdOpenedEvent");
            #endif
        }

        //Invoked when the user completed the video and should be rewarded. 
        //If using server-to-server callbacks you may ignore this events and wait for the callback from the ironSource server.
        //@param - placement - the Placement the user completed a video from.
        void RewardedVideoAdRewardedEvent (IronSourcePlacement ssp) {
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] unity-script: I got RewardedVideoAdRewardedEvent, amount = " + ssp.getRewardAmount() + " name = " + ssp.getRewardName());
            #endif
            _adsViewController.showRaward(_lastTag, 0);
            AdsHelper.updateHeyzapPrefs(
                _lastTag,
                _advertismentXml
            );
            DevToDevSendAdsProcess(_lastTag, false);
        }

        //Invoked when the rewarded video ad view is about to be closed.
        //Your activity will now regain its focus.
        void RewardedVideoAdClosedEvent () {
            SettupBackFromAds();
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] unity-script: I got RewardedVideoAdClosedEvent");
            #endif
        }

        //Invoked when the video ad starts playing.
        void RewardedVideoAdStartedEvent () {
            Debug.Log("[AD] unity-script: I got RewardedVideoAdStartedEvent");
        }

        //Invoked when the video ad finishes playing.
        void RewardedVideoAdEndedEvent () {
            Debug.Log("[AD] unity-script: I got RewardedVideoAdEndedEvent");
        }

        //Invoked when the RewardedVideo call to show a rewarded video has failed.
        //@param error The reason for the error
        void RewardedVideoAdShowFailedEvent (IronSourceError error) {
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] unity-script: I got RewardedVideoAdShowFailedEvent, code :  " 
                + error.getCode() + ", description : " + error.getDescription());
            #endif
        }

        //Invoked when the end user clicked on the RewardedVideo ad
        void RewardedVideoAdClickedEvent (IronSourcePlacement ssp) {
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
            #endif
        }
#endregion

#region oferwall callbacks
        //Invoked when the offerwall becomes visible. 
        //This is the time to pause the game or do any other action as the offerwall is opening.
        void OfferwallOpenedEvent () {
            OfferWallWasOpened = true;
            DevToDevSendAdsProcess("oferwall_hard_free", true);
            SettupShowingAds();
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] I got OfferwallOpenedEvent");
            #endif
        }

        //Invoked when the Offerwall is closed and the user returns to the game.
        void OfferwallClosedEvent () {
            SettupBackFromAds();
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] I got OfferwallClosedEvent");
            #endif

            _adsViewController.showDeferredRewardWindow();
        }

        //Invoked when the method 'showOfferwall' is called and the OfferWall fails to load.
        //@param error - A Description of the error.
        void OfferwallShowFailedEvent (IronSourceError error) {
            SettupBackFromAds();
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] I got OfferwallShowFailedEvent, code :  " 
                + error.getCode() + ", description : " + error.getDescription());
            #endif
        }

        //Invoked each time the user completes an Offerwall offer.
        //@param dict - holds the credited amount and the total lifetime credit
        //{ 	"credits"	   : credits,
        //		"totalCredits" : totalCredits
        //}
        void OfferwallAdCreditedEvent (Dictionary<string,object> dict) {
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] I got OfferwallAdCreditedEvent, current credits = " + dict["credits"] + " totalCredits = " + dict["totalCredits"]);
            #endif
            _offerWallRewardAvailable = false;
            _offerWallRewardAmount = 0;
            foreach (var k in dict.Keys) {
                Debug.Log("[AD]  Key = " + k + " val = " + dict[k]);
            }
            int current = 0;
            if (int.TryParse((string)dict["credits"], out current)) {
                if (!OfferWallWasOpened) {
                    Debug.Log("[AD] blocking double oferwall - new run of application - oferwall wasnt opened before");
                    return;
                }
                if (current > 0) {
                    _offerWallRewardAmount = current;
                    _offerWallRewardAvailable = true;
                } else {
                    return;
                }
                if (instance.isOfferWallRewardAvailable() && instance.offerWallReward() > 0) {
                    _adsViewController.showOfferWallReward(instance.offerWallReward(),
                        delegate () {
                            instance.offerWallGot();
                        }
                    );
                }
            }
        }

        //Invoked when the method 'getOfferWallCredits' fails to retrieve the user's credit balance info.
        //@param error - A Description of the error.
        void GetOfferwallCreditsFailedEvent (IronSourceError error) {
            #if UNITY_EDITOR
            #else
            Debug.Log("[AD] I got GetOfferwallCreditsFailedEvent, code :  " 
                + error.getCode() + ", description : " + error.getDescription());
            #endif
        }

        //Invoked when there is a change in the Offerwall availability status.
        //@param - available - value will change to YES when Offerwall are available. 
        //You can then show the video by calling showOfferwall(). Value will change to NO when Offerwall isn't available.
        void OfferwallAvailableEvent (bool canShowOfferwal) {
            Debug.Log("[AD] I got OfferwallAvailableEvent, value = " + canShowOfferwal);
            AvailabilityChanged.safeCall();
        }
#endregion

        private void DevToDevSendAdsProcess(string tag, bool showing) {
            DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
            if (showing) {
                param.AddParam("ads_start", 1);
            } else {
                param.AddParam("ads_reward", 1);
            }

            switch (tag) {
            case "level_complete":
                analytics.DevToDevController.instance.customEvent("Ads_Type_4", param);
                break;
            case "lobby_icon":
                analytics.DevToDevController.instance.customEvent("Ads_Type_3", param);
                break;
            case "restore_products":
                analytics.DevToDevController.instance.customEvent("Ads_Type_2", param);
                break;
            case "oferwall_hard_free":
                analytics.DevToDevController.instance.customEvent("Ads_Type_5", param);
                break;
            default:
                Debug.LogError("Unknown ads type was trying to be sent on devtodev");
                break;
            }
        }

#region public interface
        private void onGameEventsHandler (string type, object arg2, object arg3) {
            if (type == "INGAME_END")
                getOfferWallRewadWithId();
        }

        public void offerWallGot() {
            DevToDevSendAdsProcess("oferwall_hard_free", false);
            _offerWallRewardAvailable = false;
            _offerWallRewardAmount = 0;
        }

        
        public bool isOfferWallRewardAvailable() {
            return _offerWallRewardAvailable;
        }

        public int offerWallReward() {
            return _offerWallRewardAmount;
        }
        
        public bool isLimited(string tag) {
            bool result = false;
            switch (tag) {
            case "level_complete":
            case "lobby_icon":
            case "restore_products":
                result = AdsHelper.isLimitRiched(tag, _advertismentXml);
                break;
            default:
                break;
            }
            return result;
        }

        public long GetTimeLeft(string tag) {
            var timeLeft = AdsHelper.GetTimeLeft(tag, _advertismentXml);
            if (timeLeft < 0) {
                ServerTimeUpdate();
                return 0;
            }
            return timeLeft;
        }
        
        public bool isAvailable(string tag = "", bool offerWall = false) {
            if (_advertismentXml == null || !_advertismentXml.IsLoaded) {
                return false;
            }
            switch(tag){
            case "level_complete":
            case "lobby_icon":
            case "restore_products":
                return (IronSource.Agent.isRewardedVideoAvailable() &&
                        AdsHelper.availableByLevel(tag, _advertismentXml, app.Game.instance.user));
            default:
                break;
            }
            return (offerWall && IronSource.Agent.isOfferwallAvailable());
        }

        public void showMediationTestSuite() {
            Debug.LogFormat("[AD] ShowMediationTestSuite not supported");
        }

        public void showOfferWall(string tag = "") {
            showAd(AdType.OFFER_WALL, tag);
        }

        public void showIncentivizedAd(string tag = "") {
            showAd(AdType.INCENTIVIZED, tag);
        }

        public void showVideoAd(string tag = "") {
            showAd(AdType.VIDEO, tag);
        }
        
        //it is strange that global mute not affects IronSource ads!
        private void TurnSound(bool on) {
            if (on) {
                _tSounds.musicOn = _muzic;
                _tSounds.soundsOn = _sound;
            }
            else {
                _tSounds.musicOn = false;
                _tSounds.soundsOn = false;
            }
        }

        private void SettupShowingAds() { //hide wooding and UI
            ProcessAdsWindow.safeCall(true);

            if (!_showingAdMode) {
                _showingAdMode = true;
                _muzic = _tSounds.musicOn;
                _sound = _tSounds.soundsOn;
                TurnSound(false);
            }
        }

        private void SettupBackFromAds() {
            ProcessAdsWindow.safeCall(false);
            if (_showingAdMode) {
                _showingAdMode = false;
                TurnSound(true);
            }
        }

        private void SetTimeForTag(string tag) {
            if(AdsHelper.IsFirstShowing(tag))
                AdsHelper.AssignDateForAdsTag(tag, cachedServerTime);
        }

        private void showAd(AdType type, string tag) {
            Debug.LogFormat("[AD] Show type={0}, tag={1}", type, tag);
            _lastTag = tag;
            switch (type) {
            case AdType.VIDEO:
                if(IronSource.Agent.isRewardedVideoAvailable()) {
                    SetTimeForTag(tag);
                    IronSource.Agent.showRewardedVideo();
                } else {
                    Debug.LogWarningFormat("[AD] {0} Ad with tag {1} is not available!", type, tag);
                }
                break;
            case AdType.INCENTIVIZED:
                if(IronSource.Agent.isRewardedVideoAvailable()) {
                    SetTimeForTag(tag);
                    IronSource.Agent.showRewardedVideo();
                } else {
                    Debug.LogWarningFormat("[AD] {0} Ad with tag {1} is not available!", type, tag);
                }
                break;
            case AdType.OFFER_WALL:
                if(IronSource.Agent.isOfferwallAvailable()) {
                    Debug.LogWarningFormat("[AD] {0}Ad is available!", type);
                    IronSource.Agent.showOfferwall();
                } else {
                    Debug.LogWarningFormat("[AD] {0}Ad is not available!", type);
                }
                break;
            default:
                break;
            }
        }

        public void getOfferWallRewad(string rewardId) {
            Debug.Log("[AD] getOfferWallRewad : passed id = " + rewardId);
            IronSource.Agent.getOfferwallCredits();
        }

        public void getOfferWallRewadWithId() {
            Debug.Log("[AD] GET OFFERWAL_REWARD");
            IronSource.Agent.getOfferwallCredits();
        }
#endregion

        void OnDestroy() {
            _checkConnectionHelper.OnChanged -= InternetChanged;
            if (app.Game.instance != null)
                app.Game.instance.OnChanged -= onGameEventsHandler;
        }
    }
}
