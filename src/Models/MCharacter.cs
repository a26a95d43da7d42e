/*
 * Describes one reward: its money, gold, keys and energy plus extra item counts, all collected in
 * rewardItems keyed by item id, and a state taken from the current user. UpdateLocalState later
 * moves that state between available and not completed according to user level, leaving completed
 * or freed rewards alone.
 */
using System.Collections.Generic;
using System.Xml;
using utils;	


namespace Models
{
	public class MCharacter
	{
		public Dictionary<string, int> rewardItems = new Dictionary<string,int>();
        public const int AVAILABLE = 0;
        public const int COMPLETED = 1;
        public const int NOT_COMPLETED = 2;
		public int id;
		public int rewardLevel;
		public int money;
		public int gold;
		public int keys;
		public int energy;
		public int state;
		public string hint;
		private bool _isFree;

		public MCharacter(XmlNode xml)
		{
			updateXML(xml);
		}

		/// <summary>
		/// An ad reward: the amounts of its ads.xml reward node, else the plain amounts; ready to take.
		/// </summary>
		public MCharacter(RewardDataVO data)
		{
			XmlNode xml = data.nodeXml;
			money = xml != null ? xml.attrAsInt("money") : data.money;
			gold = xml != null ? xml.attrAsInt("gold") : data.gold;
			keys = xml != null ? xml.attrAsInt("keys") : 0;
			energy = xml != null ? xml.attrAsInt("energy") : 0;
			// Only positive amounts enter rewardItems, and keys and energy are stored under the
			// ids "900" and "999".
			if (money > 0) rewardItems["money"] = money;
			if (gold > 0) rewardItems["gold"] = gold;
			if (keys > 0) rewardItems["900"] = keys;
			if (energy > 0) rewardItems["999"] = energy;
		}

		public bool IsFree
		{
			get
			{
				return _isFree;
			}
		}

		public void updateXML(XmlNode xml)
		{
			id = xml.attrAsInt("id");
			rewardLevel = xml.attrAsInt("reward_after_level");
			money = xml.attrAsInt("money");
			if (money > 0)
				rewardItems["money"] = money;
			gold = xml.attrAsInt("gold");
			if (gold > 0)
				rewardItems["gold"] = gold;
			keys = xml.attrAsInt("keys");
			if (keys > 0)
				rewardItems["900"] = keys;
			energy = xml.attrAsInt("energy");
			if (energy > 0)
				rewardItems["999"] = energy;
            hint = app.Game.instance.getText("CHIEFS_HELP_HINT_" + id);

			XmlNodeList xmlList = xml.ChildNodes;
			if (xmlList.Count > 0)
			{
				// A child node whose id is already present replaces that count, so a child with id
				// "money" overrides the money attribute in rewardItems.
				foreach (XmlNode node in xmlList)
				{
					string itemId = node.attrAsString ("id");
					if (rewardItems.ContainsKey (itemId)) {
						rewardItems [itemId] = node.attrAsInt ("count");
                    }
					else
					{
						rewardItems.Add (itemId, node.attrAsInt ("count"));
					}
				}
			}

			state = app.Game.instance.user.getChiefHelpState(id, rewardLevel);// 0 - active, 1 - complete, 2 - notCompleted
		}		

		public void UpdateLocalState(int userLevel)
		{
			if (state == COMPLETED || IsFree)
				return;
			// Example: with rewardLevel 10, user level 11 gives AVAILABLE, while level 10 gives
			// NOT_COMPLETED.
			state = userLevel > rewardLevel ? AVAILABLE : NOT_COMPLETED;
		}

		public void free()
		{
			_isFree = true;
		}
	}
}
