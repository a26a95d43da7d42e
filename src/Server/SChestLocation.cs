/*
 * Grants the reward of an opened chest and then marks the chest as handled. giveBonus reads the
 * player's chest list from progress and looks up the chest's entry by id. When the entry's status
 * field is 1, it takes the first reward of the chest's first sub node in the chests game XML.
 * Currency, key and energy rewards go straight to the user, and any other reward id is stored as
 * an item through SItem. Once the entry is found, the chest is set to status 2 whatever its status
 * was, and progress is saved only if that update reports a change.
 */
using UnityEngine;
using System;
using System.Xml;

using LitJson;

using utils;
using data;

namespace Server
{
	/// <summary>
	/// Выдаёт награду из открытого сундука
	/// </summary>
	public class SChestLocation
	{
		public const string PAYMENT_TYPE = "chest";
		public const string REWARD_TYPE_MONEY = "money";
		public const string REWARD_TYPE_GOLD = "gold";
		public const string REWARD_TYPE_ENERGY = "energy";
		public const string REWARD_TYPE_KEYS = "keys";
		public const string FIELD_ACTIVE_TIME = "active_time";

		public const string ENERGY_MAX = "max";
		public const string ENERGY_NOLIMIT = "energy_no_limit";



		public SChestLocation()
		{}

		public void giveBonus (int id)
		{
			int chaestId = id;
			
			System.Object chests = LocalServer.instance.progress.getChest();
			JsonData jsonData = new JsonData();
			jsonData.SetJsonType (JsonType.Array);
			if (chests != null)
			{
				// The chest list is round-tripped through JSON text so it can be checked as
				// JsonData. With no chests it stays an empty array and nothing happens.
				jsonData = externalLib.Json.ToObject(externalLib.Json.ToJson(chests, false, false));
			} 

			if(jsonData.Count > 0)
			{
				System.Collections.Generic.Dictionary<string, int> items = new System.Collections.Generic.Dictionary<string, int>();
				JsonData chest = new JsonData();
				chest = LocalServer.instance.progress.getChestDataFromList(id);


			if(chest != null) 
			{
				int status = (int) chest["s"];
				if(status == 1)
				{
					XmlNode chestNode = LocalServer.instance.gameXML["chests"].findChild(x => x.attrAsInt("id") == id).getChildrenOfType("sub")[0];
					if(chestNode != null)
					{
						// The reward's count attribute is the amount granted. When it reads as -1,
						// nothing is granted.
						int timer = chestNode.getChildrenOfType("reward")[0].attrAsInt("count", true);
						string award_id = chestNode.getChildrenOfType("reward")[0].attrAsString("id");
						if(timer != -1)
						{
							items = new System.Collections.Generic.Dictionary<string, int>();
							// For example, a reward with id gold and count 50 adds 50 gold, while
							// an id matching no case becomes one item entry with count 50.
							switch (award_id) {
							case REWARD_TYPE_MONEY:
								LocalServer.instance.user.addMoney(timer);
								break;
							case REWARD_TYPE_GOLD:
								LocalServer.instance.user.addGold(timer);
								break;
							case REWARD_TYPE_KEYS:
								LocalServer.instance.user.addKeys(timer);
								break;
							case ENERGY_NOLIMIT:
								LocalServer.instance.user.addInfinityEnegryTime(timer);
								break;
							case "999":
							case REWARD_TYPE_ENERGY:
								LocalServer.instance.user.addEnergy(timer);
								break;
							default:
								items[award_id] = timer;
								break;
							}
						}

					}
				}
				

				if(items.Keys.Count > 0) {
					SItem itemsTmp = new SItem();
					foreach(System.Collections.Generic.KeyValuePair<string, int> item in items) {
						itemsTmp.addItem(item.Key, item.Value);
					}
					itemsTmp.save();
				}

				// The chest is marked as handled only at this point, after any items have been
				// saved.
				bool isUpdated = LocalServer.instance.progress.updateChest(chaestId, 2);

				if(isUpdated) {
					LocalServer.instance.progress.save();
				}
				

			}



			}
		}
		
	}
}
