/*
 * Forwards the wheel's stop and close buttons to the presenter. A stop picks a prize and closes
 * the wheel through the model.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	/// <summary>
	/// Fortune wheel view: stop and close buttons.
	/// </summary>
	public class FortuneWheelPopupView : MonoBehaviour, IWindowView
	{
		private IFortuneWheelPopupPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (IFortuneWheelPopupPresenter)presenter;
		}

		public void stopPressed()
		{
			_presenter.stopPressed();
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
