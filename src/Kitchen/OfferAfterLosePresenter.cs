/*
 * Presenter for the after-lose offer: closing counts as a cancel, while buying starts the purchase
 * and then closes the window as "ok" at once.
 */
namespace Kitchen
{
    public class OfferAfterLosePresenter : IOfferAfterLosePresenter
	{
		IOfferAfterLoseModel _model;

		public void init(Engine.IWindowModel model, Engine.IWindowView view)
		{
			_model = (IOfferAfterLoseModel)model;
		}

		public void destroy()
		{
		}

		public void closePressed()
		{
			_model.close(true);
		}

		public void buyPressed(string purchaseId)
		{
			_model.buy(purchaseId);
			_model.close(false);
        }
	}
}
