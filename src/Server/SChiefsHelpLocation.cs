/*
 * Grants the reward for a chief's help entry. giveBonus first asks progress to mark the entry as
 * received and goes on only when that call reports a change. The entry's node in the chiefshelp
 * game XML can carry money, gold, keys and energy attributes, and each is added when positive.
 * Reward children name either one of these four currencies or an item id, and each currency reward
 * adds its count directly to the user.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

using LitJson;

using utils;

namespace Server
{
	/// <summary>
	/// Выдаёт награду за помощь шефа
	/// </summary>
	public class SChiefsHelpLocation
	{
		public const string REWARD_TYPE_MONEY = "money";
		public const string REWARD_TYPE_GOLD = "gold";
		public const string REWARD_TYPE_ENERGY = "energy";
		public const string REWARD_TYPE_KEYS = "keys";





		public SChiefsHelpLocation()
		{}

		public void giveBonus (int id)
		{
			JsonData chiefsHelpList = LocalServer.instance.progress.getChiefHelp();
			int lastLevel = LocalServer.instance.progress.getLastLevel();
	
			// Granting depends on this status update succeeding, so the reward is tied to the
			// entry's status change.
			bool isUpdated = LocalServer.instance.progress.updateChiefshelp(id, SBaseProgress.CHIEFSHELP_STATUS_RECEIVED);

			if(isUpdated) {
				XmlNode chiefsHelp = LocalServer.instance.gameXML["chiefshelp"].findChild(x => x.attrAsInt("id") == id);
				List<XmlNode> rewards = chiefsHelp.getChildrenOfType("reward");

				Dictionary<string, int> items = new Dictionary<string, int>();
				
				if(rewards != null) 
				{
					
					// Attribute amounts are granted in addition to any matching reward children,
					// so a node giving gold both ways grants both.
					int money = chiefsHelp.attrAsInt(REWARD_TYPE_MONEY);
					int gold = chiefsHelp.attrAsInt(REWARD_TYPE_GOLD);
					int keys = chiefsHelp.attrAsInt(REWARD_TYPE_KEYS);
					int energy = chiefsHelp.attrAsInt(REWARD_TYPE_ENERGY);
					
					if(money > 0) 
					{
						LocalServer.instance.user.addMoney(money);
					}
					
					if(gold > 0) 
					{
						LocalServer.instance.user.addGold(gold);
					} 
					
					if(keys > 0) 
					{
						LocalServer.instance.user.addKeys(keys);
					} 
					
					if(energy > 0) 
					{
						LocalServer.instance.user.addEnergy(energy);
					}
					
					
					if(rewards.Count > 0) {

						foreach(XmlNode reward in rewards) 
						{
							int count = reward.attrAsInt("count");
							string awardId = reward.attrAsString("id");
							
							if(awardId == REWARD_TYPE_MONEY) 
							{
								LocalServer.instance.user.addMoney(count);
							} 
							else if(awardId == REWARD_TYPE_GOLD) 
							{
								LocalServer.instance.user.addGold(count);
							} 
							else if(awardId == REWARD_TYPE_KEYS) 
							{
								LocalServer.instance.user.addKeys(count);
							} 
							else if(awardId == REWARD_TYPE_ENERGY) 
							{
								LocalServer.instance.user.addEnergy(count);
							} 
							else 
							{
								// A repeated item id keeps only its last count, because the
								// dictionary entry is overwritten.
								items[awardId] = count;
							}
						}

						// Items are gathered first and then written through a single SItem save.
						if(items.Keys.Count > 0) 
						{
							SItem itemsTmp = new SItem();
							foreach(KeyValuePair<string, int> item in items) 
							{
								itemsTmp.addItem(item.Key, item.Value);
							}
							
							itemsTmp.save();
						}
						
						LocalServer.instance.progress.save();
					}
				}
			}
		}
	}
}
