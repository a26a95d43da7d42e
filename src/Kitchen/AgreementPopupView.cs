/*
 * Unity view of the agreement popup; its privacy, terms and agree handlers go to the presenter
 * from init, which must be an AgreementPopupPresenter or the cast throws.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	public class AgreementPopupView : MonoBehaviour, IWindowView
	{
		private AgreementPopupPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (AgreementPopupPresenter)presenter;
		}

		public void privacyPressed()
		{
			_presenter.privacyPressed();
		}

		public void termsPressed()
		{
			_presenter.termsPressed();
		}

		public void agreePressed()
		{
			_presenter.agreePressed();
		}
	}
}
