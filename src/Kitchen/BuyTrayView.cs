/*
 * Unity view for the tray purchase window: it keeps the presenter given to init and forwards close
 * and buy presses. It plays the buy sound on every buy press, whether or not the user can afford
 * the item.
 */
using Engine;
using UnityEngine;
using Engine.Bindings;
using Zenject;
using utils;

namespace Kitchen {
	public class BuyTrayView : MonoBehaviour, IWindowView {
		[Inject]
		readonly TSounds _tSounds;

		IBuyTrayPresenter _presenter;

		public void initWin() {
		}

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(Engine.IWindowPresenter presenter) {
			_presenter = (IBuyTrayPresenter)presenter;

		}

		public void closePressed() {
			_presenter.closePressed();
		}

		public void buyPressed() {
			_presenter.buyPressed();
			_tSounds.PlaySound(sound.SoundConstants.BUY, 0);
		}
	}
}
