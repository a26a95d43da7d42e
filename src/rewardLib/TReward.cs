/*
 * Builds the payout for a set of served items: the constructor adds up each item's gold and
 * premium multiplier and places a coin clip, plus an optional extra clip, under a new root object.
 * Pressing either clip calls finish, and so does the wait timer when autoHideEnable is on. finish
 * adds gold, tips and the premium bonus to TKitchen progress and kitchen gold, counts each item
 * id, and opens a TRewardInf popup. When that popup completes it calls free, which destroys the
 * root and passes the first item's XML and the tips to onComplete.
 */
using System;
using System.Collections.Generic;
using app;
using Engine;
using Engine.Localization;
using Engine.Time;
using itemsLib;
using kitchenLib;
using sound;
using ui;
using UnityEngine;
using UnityEngine.EventSystems;
using utils;
using Xmls;
using Zenject;

namespace rewardLib
{
	public class TReward
	{
		public struct CompleteResult
		{
			public System.Xml.XmlNode target;

			public int money;
		}

		/// <summary>
		/// Delay passed to createTimer for the automatic payout.
		/// </summary>
		private const int _ANIMATION_WAIT_TIME = 2000;

		private List<TItem> _items;

		private Action<CompleteResult> _onComplete;

		private int _tips;

		private Timer timer;

		private TRewardInf rewInf;

		private int _gold;

		private float _premium;

		private GameObject _gameObject;

		private readonly DiContainer _container;

		private readonly ILog _log;

		private readonly TSounds _tSounds;

		private readonly mwUtils _mwutils;

		/// <summary>
		/// Static switch read by every constructor; when false the timer is created but never
		/// started, so only a press pays out.
		/// </summary>
		public static bool autoHideEnable = true;

		public TReward(List<TItem> items, int tips, Action<CompleteResult> onComplete, DiContainer container, string addedMovieName = "")
		{
			_log = container.Resolve<ILog>();
			_tSounds = container.Resolve<TSounds>();
			_mwutils = container.Resolve<mwUtils>();
			ITimersManager iTimersManager = container.Resolve<ITimersManager>();
			_gameObject = new GameObject("TReward");
			_items = items;
			_onComplete = onComplete;
			_container = container;
			_tips = tips;
			timer = iTimersManager.createTimer(_ANIMATION_WAIT_TIME);
			timer.onTimer += finish;
			if (autoHideEnable)
			{
				timer.start();
			}
			for (int i = 0; i < _items.Count; i++)
			{
				TItem tItem = _items[i];
				// Uses the item's "ingame" value when it is positive, otherwise "gold"; for
				// example ingame 0 and gold 15 adds 15.
				_gold += ((XmlDataAdapter.attrAsInt(tItem.itemXML, "ingame") <= 0) ? XmlDataAdapter.attrAsInt(tItem.itemXML, "gold") : XmlDataAdapter.attrAsInt(tItem.itemXML, "ingame"));
				// Premium values are summed into a multiplier that finish applies to the gold
				// total.
				_premium += tItem.premium;
			}
			if (!string.IsNullOrEmpty(addedMovieName))
			{
				Transform addedClip = _mwutils.findMovieClip(addedMovieName);
				// The extra clip is parented under movieClip, so destroying _gameObject in free
				// also removes it.
				addedClip.SetParent(movieClip);
				addedClip.localPosition = new Vector3(addedClip.localPosition.x + 25f, addedClip.localPosition.y - 5f);
				ClickReciever clickReciever = addedClip.gameObject.AddComponent<ClickReciever>();
				clickReciever.onClick.AddListener(delegate(bool down, PointerEventData data, object obj)
				{
					if (down)
					{
						finish();
					}
				});
			}
			Transform coinClip;
			if (_premium > 0f)
			{
				coinClip = _mwutils.findMovieClip("PicGoldBig");
			}
			else
			{
				coinClip = _mwutils.findMovieClip("PicGoldSmall");
			}
			coinClip.gameObject.tag = "TutorObject";
			coinClip.SetParent(movieClip);
			// Shifts the coin left by a third of its width and down by two thirds of its height; a
			// 90x60 clip lands at (-30, -40).
			coinClip.localPosition = new Vector3(0f - RectTransformUtils.GetWidth(coinClip) / 3f, 0f - RectTransformUtils.GetHeight(coinClip) / 1.5f);
			// Placed first among its siblings, ahead of any added clip.
			coinClip.SetAsFirstSibling();
			ClickReciever coinClickReciever = coinClip.gameObject.AddComponent<ClickReciever>();
			coinClickReciever.onClick.AddListener(delegate(bool down, PointerEventData data, object obj)
			{
				if (down)
				{
					finish();
				}
			});
		}

		public Transform movieClip
		{
			get
			{
				return _gameObject.transform;
			}
		}

		/// <summary>
		/// Runs when the TRewardInf popup completes, and expects _items to hold at least one item
		/// because it reads _items[0].
		/// </summary>
		public void free()
		{
			stopEvents();
			UnityEngine.Object.Destroy(_gameObject);
			if (_onComplete != null)
			{
				_onComplete(new CompleteResult
				{
					target = _items[0].itemXML,
					money = _tips
				});
			}
		}

		/// <summary>
		/// Detaches finish from the timer and nulls it, so the timer cannot pay out again; a second
		/// call does nothing.
		/// </summary>
		private void stopEvents()
		{
			if (timer != null)
			{
				timer.onTimer -= finish;
				timer.stop();
				timer = null;
			}
		}

		private void finish(TimerEvent type = TimerEvent.TIMER)
		{
			// While the game is paused, the wait is restarted and nothing is credited.
			if (app.Game.instance.paused)
			{
				timer.stop();
				timer.start();
				return;
			}
			int gold = _gold;
			// The bonus is gold times the premium multiplier, truncated; with gold 15, _premium
			// 0.5 and tips 3 this gives 7 and a total of 25.
			int premiumGold = (int)(_premium * (float)gold);
			int totalGold = _tips + gold + premiumGold;
			TKitchen.progress.g += totalGold;
			TKitchen.progress.t += _tips;
			TKitchen.progress.p += premiumGold;
			// Counts one collected reward per payout.
			TKitchen.progress.c++;
			for (int i = 0; i < _items.Count; i++)
			{
				TItem tItem = _items[i];
				string key = tItem.itemId.ToString();
				// Keeps a per-item-id tally in progress, starting each new key at 1.
				if (TKitchen.progress.i.ContainsKey(key))
				{
					TKitchen.progress.i[key]++;
				}
				else
				{
					TKitchen.progress.i[key] = 1;
				}
			}
			_tSounds.PlaySound(SoundConstants.MONEY_PICKUP);
			stopEvents();
			if (TKitchen.instance != null)
			{
				TKitchen.instance.gold += totalGold;
			}
			// The popup's completion is what finally calls free.
			rewInf = new TRewardInf(this, gold, _tips, premiumGold, _container.Resolve<ILibrary>(), _container.Resolve<ILocalization>());
			rewInf.onCompleted += free;
			if (TKitchen.instance != null)
			{
				TAddAnimation.addAnimations(_mwutils, "picMoneyOne", movieClip, TKitchen.instance.clip.heart_progress_gold_mc, 5, TKitchen.instance.clip.UI);
				if (TTournamentLobby.active)
				{
					TKitchen.instance.tournamentKitchenCounter += premiumGold;
				}
			}
			// Hides the clips until free destroys them.
			_gameObject.SetActive(false);
		}
	}
}
