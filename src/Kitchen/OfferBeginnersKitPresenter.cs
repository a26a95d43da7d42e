/*
 * Presenter for the beginners kit offer: closing reports a cancel to the model, while buying only
 * starts the purchase and leaves the window open.
 */
namespace Kitchen
{
    public class OfferBeginnersKitPresenter : IOfferBeginnersKitPresenter
	{
		IOfferBeginnersKitModel _model;

		public void init(Engine.IWindowModel model, Engine.IWindowView view)
		{
			_model = (IOfferBeginnersKitModel)model;
		}

		public void closePressed()
		{
			_model.close(true);
		}

		public void buyPressed(string purchaseId)
		{
			_model.buy(purchaseId);
        }

		public void destroy()
		{
		}
	}
}
