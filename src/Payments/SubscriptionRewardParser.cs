/*
 * Builds the rewards for a subscription payment node from its reward child. Before granting
 * anything it compares the expiry time the subscription checker reports for the node's purchase_id
 * with the time stored in the user's VIP status, and grants nothing when the stored time is
 * already at or beyond it. Otherwise each reward attribute becomes its own reward, followed by a
 * subscription reward carrying the product id.
 */
using utils;
using System.Collections.Generic;
using System.Xml;
using app;
using app.models;
using app.models.user;
using app.states;
using app.states.main;
using Engine;
using Zenject;
using app.models.enemy;
using app.states.main.conditions;
using Engine.Audio;
using LitJson;
using Engine.Analytics;
using taskWithTimeOut;
using app.models.enemy.armored;
using app.models.enemy.driller;
using Purchases;

namespace Payments
{
    public class SubscriptionRewardParser : RewardParser
    {
        private const  string KEY_SUBSCRIPTION = "subscription";
        private const  string KEY_REWARD_UNLIMITED_ENERGY =  "unlimit";
        private const  string KEY_REWARD_BOOST_DISCOUNT = "boost_discount";
        private const  string KEY_REWARD_SKINS = "skins";
        private const  string KEY_PRODUCT_ID = "purchase_id";
        
        [Inject] 
        readonly IPurchasesManager purchasesManager;
        [Inject] 
        readonly Engine.Time.ITime time;
        
        private ISubscriptionChecker subscriptionChecker;
        
        public SubscriptionRewardParser()
        {}

        public List<PaymentReward> getRewards(XmlNode payment)
        {
            // The checker is created lazily on first use from the injected purchases manager,
            // which this cast requires to be a PurchasesManager; later calls reuse it.
            if (subscriptionChecker == null)
            {
                subscriptionChecker = ((PurchasesManager) purchasesManager).createChecker();
            }
            
            List<PaymentReward> rewards = new List<PaymentReward>();

            XmlNode bonus = XmlDataAdapter.findChild(payment, node => node.Name == "reward");

            if (bonus != null)
                UnityEngine.Debug.Log(bonus.OuterXml);
            
            // Defaults to granting: a node without purchase_id, or checker data or VIP status
            // lacking the "c" key, is treated as a new purchase.
            var wasPurchase = true;
            
            if (XmlDataAdapter.hasOwnProperty(payment, KEY_PRODUCT_ID))
            {
                JsonData subscriptionData =  subscriptionChecker.getSubscribtionData(XmlDataAdapter.attrAsString(payment, KEY_PRODUCT_ID));

                if (JsonDataAdapter.hasOwnProperty(subscriptionData, "c")
                    && JsonDataAdapter.hasOwnProperty(Game.instance.user.vipStatusInfo, "c"))
                {
                    // The "c" value is read as DateTime ticks and turned into a Unix timestamp, so
                    // it can be compared with the seconds stored under the VIP status "c" key.
                    var expiresTime = new System.DateTime(JsonDataAdapter.toLong(subscriptionData["c"]));
                    var nextDiscountTimeSec = time.unixTimeStamp(expiresTime);
                    int currentDiscountTimeSec = JsonDataAdapter.toInt(Game.instance.user.vipStatusInfo["c"]);

                    
                    // Equal times count as already granted: if both sides give 1000 seconds, the
                    // purchase is treated as a repeat and no rewards are built.
                    if (currentDiscountTimeSec >= nextDiscountTimeSec)
                    {
                        wasPurchase = false;
                    }
                }
            }

            if (wasPurchase && bonus != null)
            {
                if (XmlDataAdapter.hasOwnProperty(bonus, KEY_REWARD_UNLIMITED_ENERGY))
                {
                    string enInfinity = XmlDataAdapter.attrAsString(bonus, KEY_REWARD_UNLIMITED_ENERGY);
                    rewards.Add(new PaymentReward(PaymentReward.REWARD_TYPE_ENERGY_NO_LIMIT, enInfinity));
                }


                if (XmlDataAdapter.hasOwnProperty(bonus, KEY_REWARD_BOOST_DISCOUNT))
                {
                    string discount = XmlDataAdapter.attrAsString(bonus, KEY_REWARD_BOOST_DISCOUNT);
                    // The key constant serves as the reward type; its value equals
                    // PaymentReward.REWARD_TYPE_DISCOUNT.
                    rewards.Add(new PaymentReward(KEY_REWARD_BOOST_DISCOUNT, discount));
                }

                if (XmlDataAdapter.hasOwnProperty(bonus, KEY_REWARD_SKINS)
                    && !string.IsNullOrEmpty(XmlDataAdapter.attrAsString(bonus, KEY_REWARD_SKINS)))
                {
                    // Skins are added only when the attribute is non-empty and are wrapped in
                    // brackets, so "a,b" becomes "[a,b]".
                    rewards.Add(new PaymentReward(KEY_REWARD_SKINS, "[" + XmlDataAdapter.attrAsString(bonus, KEY_REWARD_SKINS) + "]"));
                }
                
                // Added whenever rewards are granted, even if the reward child carried none of the
                // attributes above.
                rewards.Add(new PaymentReward(PaymentReward.REWARD_TYPE_SUBSCRIBTION, XmlDataAdapter.attrAsString(payment, KEY_PRODUCT_ID)));
            }

            return rewards;
        }
    }
}
