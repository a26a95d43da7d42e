/*
 * Presenter for the after-bank offer. init subscribes to the model's OnChanged and destroy
 * unsubscribes. When the model reports "offerData", the data is kept and handed to the view. Buy
 * and close presses go straight to the model.
 */
namespace Kitchen
{
    public class TOfferAfterBankPresenter : ITOfferAfterBankPresenter
    {
        ITOfferAfterBankModel _model;
        TOfferAfterBankView _view;

		OfferAfterBankData _offerData;

		public TOfferAfterBankPresenter()
        {
            
        }

        public ITOfferAfterBankModel model { get { return _model; } }

        public TOfferAfterBankView view { get { return _view; } }

        public void init(Engine.IWindowModel model, Engine.IWindowView view)
        {
            _model = (ITOfferAfterBankModel) model;
            _view = (TOfferAfterBankView) view;

            _model.OnChanged += OnChanged;
        }

		void OnChanged(string fieldName, object o, object offerData)
		{
			// Only "offerData" is handled; every other field name is ignored.
			switch (fieldName)
			{
				case "offerData":
					_offerData = (OfferAfterBankData)offerData;
					_view.setOfferAfterBankView(_offerData);
                    break;
            }
        }

		public void buyPressed(string purchseId)
		{
			_model.buy(purchseId);
        }

        public void closePressed()
        {
			_model.close();
        }

        public void destroy()
        {
            _model.OnChanged -= OnChanged;
        }
    }
}
