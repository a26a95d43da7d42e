using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

using LitJson;

using utils;
using data;

namespace Server
{
	/// <summary>
	/// Активирует записывает/убирает всю информацию о пройденных бонусных уровнях
	/// </summary>
	public class SBonusLevelLocation
	{
		/// <summary>
		/// Stays 0 until complete sets it.
		/// </summary>
		private int giveStars;
		private static System.Predicate<System.Xml.XmlNode> ti;
		private static System.Predicate<System.Xml.XmlNode> tj;

		public SBonusLevelLocation()
		{}

		/// <summary>
		/// Тут выполняем старт бонусного уровня.
		/// 1 - снимаем деньги с аккаунта.
		/// 2 - списываем айтемы.
		/// </summary>
		public void start (int levelId, string itemsList)
		{
			XmlNode bonuses = LocalServer.instance.gameXML ["bonusLevels"];

			//находим нужную ноду, в ней в аттрибуте money содержится нужная сумма или нет
			int coins = utils.XmlDataAdapter.attrAsInt(utils.XmlDataAdapter.findChild(bonuses, x => utils.XmlDataAdapter.attrAsInt(x, "id") == levelId), "money");
			// The same bonusLevels node is looked up again for each price attribute.
			int priceInKeys = utils.XmlDataAdapter.attrAsInt(utils.XmlDataAdapter.findChild(bonuses, x => utils.XmlDataAdapter.attrAsInt(x, "id") == levelId), "keys");
			int priceInGold = utils.XmlDataAdapter.attrAsInt(utils.XmlDataAdapter.findChild(bonuses, x => utils.XmlDataAdapter.attrAsInt(x, "id") == levelId), "gold");


			
			SBonusLevelProgress bprogress = new SBonusLevelProgress();
            bprogress.progressObject = LocalServer.instance.progress.progressObject;
			// With no entry yet, this registers the level with an expiry time, but only if its
			// opening level is below the last level passed.
			bprogress.checkAccessToLevel(levelId, true);


			// Only one currency is charged, in the order money, keys, gold. A level priced in both
			// money and keys costs money only.
			if(coins > 0)
			{
				LocalServer.instance.user.decMoney(coins);
			}
			else if(priceInKeys > 0)
			{
				LocalServer.instance.user.decKeys(priceInKeys);
			}
			else if(priceInGold > 0)
			{
				LocalServer.instance.user.decGold(priceInGold);
			}

			// The used items are saved right away. The user is saved by the caller.
			SItem items = new SItem ();
			items.useItems(itemsList);
			items.save();
		}


		public int getGivenStars ()
		{
			return giveStars;
		}

		public void setGivenStars (int a)
		{
			giveStars = a;
		}

		/// <summary>
		/// Тут записываем информацию о пройденном бонусном уровне.
		/// 1 - начисляем монетки.
		/// 2 - начисляем звезды
		/// 3 - если есть бонус по условиям уровня - начисляем айтемы пользователю.
		/// </summary>
		public void complete (int levelId, int gold, JsonData tasksList, bool statusPassedLevel)
		{
			//начисление монет

			LocalServer.instance.user.addGold (gold);


			SBonusLevelProgress levelProgress = new SBonusLevelProgress();
            levelProgress.progressObject = LocalServer.instance.progress.progressObject;
			levelProgress.checkAccessToLevel(levelId, false);

			//заносим этот бонус в in-game бонус-уровень контейнер и получаем в результате бонусную ноду (если звёзд было заработано достаточно по условиям)

			XmlNode bonus = levelProgress.update (levelId, gold, statusPassedLevel);
			// update sets the stars and keys, so both reads must come after it.
			setGivenStars (levelProgress.getPassLevelStars ());
			// Keys are only the gain over the stored star record. With no gain the count stays 0
			// and nothing is added.
			LocalServer.instance.user.addKeys (levelProgress.getPassLevelKeys());

			//обновление тасков
			STask t = new STask ();
			t.updateTasks (tasksList);
			
			// Null when the level has no progress entry, or has no bonus node for the stars
			// earned.
			if(bonus != null) 
			{
				// Grants the gold, money, keys and energy attributes on the bonus node.
				LocalServer.instance.user.addBonus(bonus);		
				
				if(bonus.findChild(x => x.attrAsInt("id") > 0).attrAsInt("id") > 0) 
				{
					List<XmlNode> nodes = bonus.findChild(x => x.attrAsInt("id") > 0).getChildrenOfType("item");

					SItem itemsTmp = new SItem();
					// Items come from every child of the bonus node, each one by its id and count
					// attributes.
					foreach(XmlNode node in bonus.ChildNodes) {
						itemsTmp.addItem(node.attrAsString("id"), node.attrAsInt("count"));
					}
	
					itemsTmp.save();
				}
			}
			
			// Progress and tasks are saved last. The user is saved by the controller.
			levelProgress.save ();
			t.save();
		}
	}
}
