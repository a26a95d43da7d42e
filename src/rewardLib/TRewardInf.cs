/*
 * Reward breakdown popup: shows money, tips (or a no-tips message when tips are zero) and premium
 * (hidden when it is zero), placed at the reward's position on the kitchen reward layer. When the
 * PicRewardInf component completes, the popup destroys itself and raises onCompleted, which
 * TReward uses to free itself.
 */
using System;
using app;
using Engine.Localization;
using Engine.Management;
using kitchenLib;
using UnityEngine;
using utils;

namespace rewardLib
{
	public class TRewardInf
	{
		public Transform picRewardInf;

		public Action onCompleted;

		private GameObject _gameObject;

		public TRewardInf(TReward reward, int money, int tips, int premium, ILibrary library, ILocalization localization)
		{
			// Without a kitchen nothing is built and onCompleted is never raised.
			if (TKitchen.instance == null)
			{
				return;
			}
			picRewardInf = library.createMovieClip("PicRewardInf");
			_gameObject = picRewardInf.gameObject;
			PicRewardInf component = picRewardInf.GetComponent<PicRewardInf>();
			component.onCompleted += free;
			component.money.text = "+" + money + localization["REWARD_MONEY"];
			if (tips == 0)
			{
				component.tips.text = localization["NO_TIPS"];
			}
			else
			{
				component.tips.text = "+" + tips + localization["TIPS_COUNT"];
			}
			component.premium.text = "+" + premium + localization["PREMIUM_PRODUCT_TIPS"];
			if (premium == 0)
			{
				component.premium.gameObject.SetActive(false);
			}
			UnityAdapter.addChild(TKitchen.instance.clip.rewardLayer, _gameObject.transform, false);
			// Copies the world position, so the popup appears where the coin was.
			_gameObject.transform.position = reward.movieClip.position;
		}

		private void free()
		{
			UnityEngine.Object.Destroy(_gameObject);
			if (onCompleted != null)
			{
				onCompleted();
			}
		}
	}
}
