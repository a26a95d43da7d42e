/*
 * Unity view of the popup that sends its close press to the presenter it gets in init.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	public class AdOfferWallClosePopupView : MonoBehaviour, IWindowView
	{
		private AdOfferWallClosePopupPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (AdOfferWallClosePopupPresenter)presenter;
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
