/*
 * Turns one payment XML node into the list of rewards it grants. The node's own type and count
 * attributes always give the first reward, and an "energy" type is renamed by its subtype
 * attribute. A bonus child holding an energy element with a non-empty, non-zero infinity attribute
 * adds a second, unlimited-energy reward.
 */
using utils;
using System.Collections.Generic;
using System.Xml;
using app;
using app.models;
using app.states;
using app.states.main;
using Engine;
using Zenject;
using app.models.enemy;
using app.states.main.conditions;
using LitJson;
using Engine.Analytics;
using taskWithTimeOut;
using app.models.enemy.armored;
using app.models.enemy.driller;
using Engine.Audio;

namespace Payments
{
    public class PurchaseRewardParser : RewardParser
    {
        [Inject] readonly ILog _log;
        
        public PurchaseRewardParser()
        {}
        
        public List<PaymentReward> getRewards(XmlNode payment)
        {
            List<PaymentReward> rewards = new List<PaymentReward>();
            
            string type = XmlDataAdapter.attrAsString(payment, "type");
            string count = XmlDataAdapter.attrAsString(payment, "count");

            if(type == "energy")
            {
                var subtype = XmlDataAdapter.attrAsString(payment, "subtype");
                // Subtype "setmax" maps to energy_add_max and "infinity" to energy_no_limit; any
                // other subtype, or none, leaves the type as plain "energy".
                switch(subtype)
                {
                    case "setmax":
                    {
                        type = PaymentReward.REWARD_TYPE_ENERGY_ADD_MAX;
                    }
                        break;
                    case "infinity":
                    {
                        type = PaymentReward.REWARD_TYPE_ENERGY_NO_LIMIT;
                    }
                        break;
                }
            }
            
            rewards.Add(new PaymentReward(type, count));

            XmlElement bonus = payment["bonus"];
		
            if (bonus != null)
            {
                XmlElement energy = bonus["energy"];
			
                if(energy != null)
                {
                    string enInfinity = XmlDataAdapter.attrAsString(energy, "infinity");
                    // An empty value and "0" both mean no bonus, so infinity="0" adds nothing
                    // while infinity="3" adds an energy_no_limit reward with count "3".
                    if(!string.IsNullOrEmpty(enInfinity) && enInfinity != "0")
                    {
                        rewards.Add(new PaymentReward(PaymentReward.REWARD_TYPE_ENERGY_NO_LIMIT, enInfinity));
                    }
                }
            }
		
            return rewards;
        }
    }
}
