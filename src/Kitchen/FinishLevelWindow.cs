namespace Kitchen
{
	using System.Collections.Generic;
	using System.Xml;
	using Engine;
	using mapLib;
	using utils;

	public class FinishLevelWindow : Window
	{
		public FinishLevelWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}

		/// <summary>
		/// The rewards of a won level as the server grants them: the location's "bonus" node on the
		/// first win (a bonus level's "bonus" + stars node on every win), then the keys for new
		/// stars. Owned technic items are left out. The gold earned is shown apart, not listed.
		/// </summary>
		public static List<RewardData> calculateBonus(TLocation loc, int stars, bool firstTime, int keys, int gold)
		{
			var list = new List<RewardData>();
			XmlNode node = loc.isBonusLevel ? loc.location.xml["bonus" + stars] : (firstTime && stars > 0 ? loc.location.xml["bonus"] : null);
			if (node != null)
			{
				foreach (XmlNode item in node.ChildNodes)
				{
					var mItem = app.Game.instance.user.items.find(item.attrAsInt("id"));
					if (mItem != null && mItem.isTechnic && mItem.count > 0)
					{
						continue;
					}
					list.Add(new RewardData { type = RewardData.RewardType.Item, amount = System.Math.Max(1, item.attrAsInt("count", false)), rewardItem = mItem });
				}
				addReward(list, RewardData.RewardType.Energy, node.attrAsInt("energy", false));
				addReward(list, RewardData.RewardType.Money, node.attrAsInt("money", false));
				addReward(list, RewardData.RewardType.Gold, node.attrAsInt("gold", false));
				addReward(list, RewardData.RewardType.Keys, node.attrAsInt("keys", false));
			}
			addReward(list, RewardData.RewardType.Keys, keys);
			return list;
		}

		private static void addReward(List<RewardData> list, RewardData.RewardType type, int amount)
		{
			if (amount > 0)
			{
				list.Add(new RewardData { type = type, amount = amount });
			}
		}
	}
}
