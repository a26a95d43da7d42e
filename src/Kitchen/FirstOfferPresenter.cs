/*
 * Presenter that links the first-offer model to its view. init subscribes to model changes; an
 * offer list the model publishes is kept and handed to the view, and buy and close presses go back
 * to the model. init must run before the model publishes data, and destroy removes the
 * subscription.
 */
using System.Collections.Generic;
using Engine;
using LitJson;

namespace Kitchen
{
    public class FirstOfferPresenter : IFirstOfferPresenter, IWindowPresenter
    {
        private IFirstOfferModel _model;
        private FirstOfferView _view;

        private List<JsonData> _firstOfferData = new List<JsonData>();

        public FirstOfferPresenter()
        {
        }

        public IFirstOfferModel model
        {
            get { return _model; }
        }

        public FirstOfferView view
        {
            get { return _view; }
        }

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IFirstOfferModel)model;
            _view = (FirstOfferView)view;
            
            _model.OnChanged += OnChanged;
        }

        /// <summary>
        /// Only the "firstOfferData" field is acted on; other field names are ignored.
        /// </summary>
        private void OnChanged(string fieldName, object o, object offerData)
        {
            switch (fieldName)
            {
                case "firstOfferData":
                    _firstOfferData = offerData as List<JsonData>;
                    _view.setFirstOfferView(_firstOfferData);
                    break;
            }
        }

        public void buyPressed(string purchaseId)
        {
            _model.buy(purchaseId);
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
