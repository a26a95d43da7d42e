/*
 * Passes the agreement popup's presses to its model: privacy and terms open localized links, and
 * agree stores acceptance and closes with "ok".
 */
namespace Kitchen
{
	using Engine;

	public class AgreementPopupPresenter : IWindowPresenter
	{
		private AgreementPopupModel _model;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (AgreementPopupModel)model;
		}

		public void destroy() { }

		public void privacyPressed()
		{
			_model.showPrivacy();
		}

		public void termsPressed()
		{
			_model.showTerms();
		}

		public void agreePressed()
		{
			_model.agree();
		}
	}
}
