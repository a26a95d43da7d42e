/*
 * Draws the daily bonus days and sends the player's share choice when the reward is taken.
 */
using System.Collections.Generic;
using Engine;
using kitchenLib;
using LitJson;
using Social;
using UnityEngine;
using uiLib;
using UnityEngine.UI;
using Zenject;

namespace Kitchen {
	public class DailyBonusView : MonoBehaviour, IWindowView {
		[Inject]
		private readonly ILog _log = null;
		[Inject]
		private readonly ISocialManager _social;
		[SerializeField]
		private List<DailyBonusItemView> _dayItems;
		[SerializeField]
		private Transform _conteinerDays;
		[SerializeField]
		private Toggle _checkBox;
		private DailyBonusPresenter _presenter;

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (DailyBonusPresenter)presenter;
		}

		/// <summary>
		/// Resets the share box to off and shows it only to logged-in users. Each slot is filled
		/// from the same index in days, so days must have at least as many entries as there are
		/// slots. Every slot also gets the current day number "d".
		/// </summary>
		public void initDaysPanel(List<DailyBonusItemData> days, JsonData dailyBonusData) {
			_checkBox.isOn = false;
			_checkBox.gameObject.SetActive(_social.isLoggedIn);
			for (int i = 0; i < _dayItems.Count; i++) {
				_dayItems[i].setData(days[i], (int)dailyBonusData["d"]);
			}
		}

		public void receivePressed() {
			_presenter.receivePressed(_checkBox.isOn);
		}

		public void closePressed() {
			_presenter.closePressed();
		}
	}
}
