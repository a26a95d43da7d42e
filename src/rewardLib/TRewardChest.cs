/*
 * A timed bonus chest. The type string picks the clip and the reward: extra guests, added time, or
 * gold taken at random from the scroll rewards list. A timer drives onTimer, which switches the
 * clip to blinking and later frees the chest if nobody clicks it. A click stops the timer and
 * plays "open", and the end of that animation runs finish, which applies the reward and calls
 * free. free removes the chest from TGuest.rewardChests, detaches the timer and destroys the view.
 */
using System;
using app;
using Engine;
using Engine.Time;
using kitchenLib;
using ui;
using UnityEngine;
using utils;
using Xmls;
using Zenject;

namespace rewardLib
{
	public class TRewardChest
	{
		public const string ChestGoldType = "gold";

		public const string ChestTimeType = "time";

		public const string ChestGuestType = "guest";

		private const int TIMER_DURATION = 10;

		private const int TIMER_START_BLINK = 7;

		private readonly DiContainer _container;

		private readonly IRandom _random;

		private string _addGuest = "guest";

		private int _quantity;

		private TRewardChestView _chestClip;

		private Timer timer;

		/// <summary>
		/// Parsed once from the scroll node's comma-separated "rewards" attribute and shared by all
		/// gold chests.
		/// </summary>
		private static string[] scrollRewards;

		public TRewardChest(int value, string addGuest, DiContainer container)
		{
			_container = container;
			_random = _container.Resolve<IRandom>();
			_quantity = value;
			_addGuest = addGuest;
			ITimersManager iTimersManager = container.Resolve<ITimersManager>();
			// Ticks every 1000 for TIMER_DURATION repeats, and onTimer reads currentCount to
			// decide when to blink and when to expire.
			timer = iTimersManager.createTimer(1000, TIMER_DURATION);
			timer.onTimer += onTimer;
			timer.start();
			ILibrary iLibrary = container.Resolve<ILibrary>();
			// Only the three type constants pick a clip, and _chestClip is used right after the
			// switch.
			switch (_addGuest)
			{
			case "guest":
				_chestClip = iLibrary.createMovieClip("touristChestGuests").GetComponent<TRewardChestView>();
				break;
			case "time":
				_chestClip = iLibrary.createMovieClip("touristChestTime").GetComponent<TRewardChestView>();
				break;
			case "gold":
				_chestClip = iLibrary.createMovieClip("chineseScroll").GetComponent<TRewardChestView>();
				if (scrollRewards == null)
				{
					scrollRewards = XmlDataAdapter.attrAsString(app.Game.instance.gameXML["scroll"], "rewards")
						.Split(',');
				}
				// Gold chests ignore the value argument; with rewards "10,20,50" the quantity
				// becomes one of those three.
				int index = _random.Range(0, scrollRewards.Length);
				_quantity = int.Parse(scrollRewards[index]);
				break;
			}
			_chestClip.onClick += onClick;
			_chestClip.gotoAndPlay("show");
		}

		public Transform movieClip
		{
			get
			{
				return _chestClip.transform;
			}
		}

		public void free()
		{
			// Searches from index 0 for this chest, and removal happens only when it is found.
			int chestIndex = TGuest.rewardChests.IndexOf(this, 0);

			if (chestIndex != -1)
			{
				CollectionsAdapter.removeAllFrom(TGuest.rewardChests, chestIndex);
			}
			if (timer != null)
			{
				timer.onTimer -= onTimer;
				timer.stop();
				timer = null;
			}
			if (!(_chestClip == null))
			{
				_chestClip.onClick -= onClick;
				UnityEngine.Object.Destroy(_chestClip.gameObject);
				_chestClip = null;
			}
		}

		private void onTimer(TimerEvent evt)
		{
			// While the kitchen is paused, the countdown restarts from zero.
			if (TKitchen.instance != null && TKitchen.instance.paused)
			{
				timer.reset();
				timer.start();
				return;
			}
			// Starts blinking at tick 7 and frees the chest at tick 10.
			if (timer.currentCount == TIMER_START_BLINK)
			{
				_chestClip.gotoAndStop("blink");
			}
			if (timer.currentCount >= TIMER_DURATION)
			{
				free();
			}
		}

		private void onClick()
		{
			if (TKitchen.instance != null && TKitchen.instance.paused)
			{
				return;
			}
			if (timer != null)
			{
				timer.stop();
			}
			// Unsubscribes first, so further clicks cannot restart the opening.
			_chestClip.onClick -= onClick;
			// Writes the amount into the view before the open animation shows it.
			_chestClip.quantity = _quantity;
			_chestClip.gotoAndPlay("open", delegate
			{
				finish();
			});
		}

		private void finish()
		{
			_chestClip.stop();
			switch (_addGuest)
			{
			case "guest":
				for (int i = 0; i < _quantity; i++)
				{
					newGuest();
				}
				break;
			case "time":
				TTimeCounter.win.time += _quantity;
				break;
			case "gold":
				// Gold is added both to the kitchen balance and to the progress total.
				TKitchen.instance.gold += _quantity;
				TKitchen.progress.g += _quantity;
				break;
			}
			free();
		}

		/// <summary>
		/// Clones a random client entry. For a monster or unknown entry it appends another such
		/// node and records a guest slot at TGuest.count plus a random offset of at least 1. It
		/// then always appends a cloned random "man" node.
		/// </summary>
		private void newGuest()
		{
			int newClient = _random.Range(0, TKitchen.instance.xmlClientCount - 1);
			var locXML = TKitchen.instance.locXML["mans"];
			var cln = locXML.ChildNodes[newClient].Clone();

			if(cln.Name == "monster")
			{
				var mnstr = XmlDataAdapter.findChild(locXML, x => x.Name == "monster").Clone();

				locXML.AppendChild(mnstr);
				
				newClient = _random.Range(0, XmlDataAdapter.attrAsInt(locXML, "count")) + 1;

				TKitchen.instance.monsterAt.Add(TGuest.count + newClient);
			}
			else if(cln.Name == "unknown")
			{
				var unkn = XmlDataAdapter.findChild(locXML, x => x.Name == "unknown").Clone();

				locXML.AppendChild(unkn);
				
				newClient = _random.Range(0, XmlDataAdapter.attrAsInt(locXML, "count")) + 1;

				TKitchen.instance.unknownAt.Add(TGuest.count + newClient);
			}


			// The index is drawn again, so the added man does not depend on the first draw.
			newClient = _random.Range(0, TKitchen.instance.xmlClientCount - 1);
			System.Xml.XmlNode xmlNode = XmlDataAdapter.getChildrenOfType(locXML, "man")[newClient].Clone();
			locXML.AppendChild(xmlNode);
			// Each call grows both the client count and the guest count by exactly one.
			TKitchen.instance.xmlClientCount++;
			TKitchen.instance.mansCount++;
		}
	}
}
