/*
 * Unity view for the VIP popup: it keeps the presenter passed to init and sends buy and close
 * button presses to it.
 */
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Zenject;
using kitchenLib.uiLib;
using utils;

namespace Kitchen {
	public class BuyVipStatusPopupView : MonoBehaviour, IWindowView {
		IBuyVipStatusPopupPresenter _presenter;

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (IBuyVipStatusPopupPresenter)presenter;
		}

		void Start() {

		}

		public void buyButtonPressed() {
			_presenter.buyVip();
		}

		public void closeButtonPressed() {
			_presenter.closePressed();
		}
	}
}
