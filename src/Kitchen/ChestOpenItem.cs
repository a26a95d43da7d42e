/*
 * List entry for one chest reward. init turns the reward's id into an image id and copies its
 * count. Bindings reach the entry through getSource under the name "item".
 */
using Engine.Displaying;
using Engine.Asses;
using Engine.Source;
using Engine.Localization;
using Engine.Bindings;
using Models;
using app;
using itemsLib;
using kitchenLib.uiLib;
using mapLib;
using UnityEngine;
using utils;

namespace Kitchen {
	public class ChestOpenItem : MonoBehaviour, ICollectionItem, ISourceProvider {
		public void init(object data, MonoBehaviour owner) {
		    var reward = (TaskChest.Reward)data;
			rewardImageId = createRewardImageId(reward.id);
			count = reward.count;
		}

		public string rewardImageId { get; private set; }

		public int count { get; private set; }

		public object getSource(string name) {
			if (name == "item") {
				return this;
		    }
			return null;
		}
 
		/// <summary>
		/// Four currency ids map to fixed image ids; gold, for example, gives "PicGold". Other ids
		/// are looked up first among "prod" items, then among any items, then among ingameItems. A
		/// found item gives its HD image when the library has that path, or else its plain pic. An
		/// id found nowhere gives "imageForChestReward" plus the id.
		/// </summary>
		string createRewardImageId(string rewardId) {
			switch (rewardId) {
				case "money":
					return "money";
				case "gold":
					return "PicGold";
				case "keys":
					return "30900";
				case "energy":
					return "picEnergy";
			}

		    var notFilteredItems = Game.instance.gameXML["items"].getChildrenOfType("prod");
		    var item = notFilteredItems.Find(x => x.attrAsString("id")==rewardId);
            if (item == null) {
                item = Game.instance.gameXML["items"].findChild(x => x.attrAsString("id")==rewardId);
                if (item == null) {
                    item = Game.instance.gameXML["ingameItems"].findChild(x => x.attrAsString("id")==rewardId);
                }		        
            }
			if (item != null) {
			    var img = ItemIcon.CorrectHDImageId(item.attrAsString("pic"));

				if (TItem._library != null && TItem._library.isPathAvailable(img))
					return img;
				return item.attrAsString ("pic");
			}
            return "imageForChestReward" + rewardId;
		}
	}
}
