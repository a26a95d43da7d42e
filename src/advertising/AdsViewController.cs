/*
 * Opens reward and offer popups through the UI manager and fills the reward popup's model with a
 * reward built from either a plain amount or an ad reward node. Reward windows receive their data
 * after showWindow returns, by casting the window's model and calling setData.
 */
using kitchenLib;
using Kitchen;
using Models;
using System;
using System.Xml;
using Engine;
using UnityEngine;
using Xmls;
using Zenject;

namespace advertising
{
    public class AdsViewController
    {
        [Inject]
        private readonly AdvertismentXmlWrapper _advertismentXml;
        private IUIManager _uiManager;

        [Inject]
        public void Construct(DiContainer container, ILog log,
            IUIManager uiManager)
        {
            this._uiManager = uiManager;
        }

        /// <summary>
        /// Tags other than the three handled here open no window. Level completion and restored
        /// products both use the XML-driven reward popup.
        /// </summary>
        public void showRaward(string tag, int value = 0)
        {
            Debug.LogFormat("showRaward = {0}", tag);
            switch(tag) {
                case "level_complete":
                    showChiefRewardWindow(tag, false, 0);
                    break;
                case "lobby_icon":
                    showFortuneWheel();
                    break;
                case "restore_products":
                    showChiefRewardWindow(tag, false, 0);
                    break;
            }
        }

        private void showFortuneWheel() {
            _uiManager.showWindow(typeof(FortuneWheelPopupWindow));
        }

        public void showOfferWallReward(int value, Action callback)
        {
            RewardDataVO data = new RewardDataVO();
            data.money = value;
            data.adReward = true;
            data.offerWallReward = true;
            MCharacter rewardData = new MCharacter(data);
            // The callback runs when the popup closes, so the caller learns when the player has
            // dismissed the reward.
            var window = _uiManager.showWindow(typeof(ChiefRewardPopup), -1, (Window closedWindow, object result) =>
            {
                callback();
            });
            var model = ((IChiefRewardPopupModel)window.model);
            model.setData(rewardData);
        }

        public void showChiefRewardWindow(string tag, bool gold = false, int value = 0)
        {
            Debug.LogFormat("showChiefRewardWindow tag = {0}, isGold = {1}, value = {2}", tag, gold, value);
            RewardDataVO data = new RewardDataVO();
            data.adReward = true;
            // For lobby_icon, the value goes to gold when gold is true and to money otherwise; for
            // example, gold false and value 50 gives money 50 and gold 0. Other tags take the
            // reward node of the ad whose id equals the tag.
            if (tag == "lobby_icon") {
                data.gold = gold ? value : 0;
                data.money = !gold ? value : 0;
            } else {
                data.nodeXml = getRewardNodeByTag(tag);
            }
            
            MCharacter rewardData = new MCharacter(data);
            var window = _uiManager.showWindow(typeof(ChiefRewardPopup));
            var model = ((IChiefRewardPopupModel)window.model);
            model.setData(rewardData);

        }

        private XmlNode getRewardNodeByTag(string tag) {
            return _advertismentXml.getAdReward(tag);
        }

        public void showDeferredRewardWindow() {
            _uiManager.showWindow(typeof(AdOfferWallClosePopupWindow));
        }
    }
}
