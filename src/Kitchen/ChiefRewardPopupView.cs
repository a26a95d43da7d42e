/*
 * Binds the reward popup's icon and count text to the presenter, which gets each sprite from the
 * model.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using Engine;
	using Models;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Shows the first reward of the ad reward popup: its picture and amount.
	/// </summary>
	public class ChiefRewardPopupView : MonoBehaviour, IWindowView
	{
		public Image icon;
		public Text countText;

		private IChiefRewardPopupPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (IChiefRewardPopupPresenter)presenter;
		}

		public void showReward(MCharacter reward)
		{
			// If rewardItems is empty, the icon and count keep their previous values. The break
			// stops after the entry that comes first in enumeration order.
			foreach (KeyValuePair<string, int> item in reward.rewardItems)
			{
				icon.sprite = _presenter.getImage(item.Key);
				countText.text = item.Value.ToString();
				break;
			}
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
