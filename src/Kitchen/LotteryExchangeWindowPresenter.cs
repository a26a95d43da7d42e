/*
 * Casts the model at init and turns the view's close and exchange clicks into the model's close()
 * and onExchange() calls.
 */
using Engine;

namespace Kitchen
{
    public class LotteryExchangeWindowPresenter : ILotteryExchangeWindowPresenter
    {
        private ILotteryExchangeWindowModel _model;

        public ILotteryExchangeWindowModel model => _model;

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (ILotteryExchangeWindowModel) model;
        }

        public void destroy()
        {
        }

        public void closePressed()
        {
            _model.close();
        }

        public void onExchangeClick()
        {
            _model.onExchange();
        }
    }
}
