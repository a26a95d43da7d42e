/*
 * Hands the popup's close press to its model, which closes the window through the UI manager.
 */
namespace Kitchen
{
	using Engine;

	public class AdOfferWallClosePopupPresenter : IWindowPresenter
	{
		private AdOfferWallClosePopupModel _model;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (AdOfferWallClosePopupModel)model;
		}

		public void closePressed()
		{
			_model.close();
		}

		public void destroy() { }
	}
}
