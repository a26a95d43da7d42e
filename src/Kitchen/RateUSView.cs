namespace Kitchen
{
	using UnityEngine;
	using Engine;
	using Zenject;
	using UnityEngine.UI;

	/// <summary>
	/// Unity view whose buttons either just close the rate-us window or mark the player as rated
	/// before closing.
	/// </summary>
	public class RateUSView : MonoBehaviour, IWindowView
	{
		private IRateUSPresenter _presenter;

		public GameObject getGameObject() { return gameObject; }

		public void init(IWindowPresenter presenter) {
			_presenter = (IRateUSPresenter)presenter;
		}

		public void closePressed() {
			_presenter.closePressed();
		}

		/// <summary>
		/// Rates first, so the flag is stored even though the window closes right after.
		/// </summary>
		public void closeForever() {
			_presenter.SetPlayerRateUS();
			_presenter.closePressed();
		}
	}
}
