/*
 * Lottery presenter: init keeps the model cast to ILotteryWindowModel, and onTakeClick forwards to
 * its onTake, so init must run first.
 */
using Engine;

namespace Kitchen {
    public interface ILotteryWindowPresenter : IWindowPresenter {
        ILotteryWindowModel model {get;}
        void onTakeClick();
    }

    public class LotteryWindowPresenter : ILotteryWindowPresenter {
        private ILotteryWindowModel _model;
        public ILotteryWindowModel model {
            get { return _model; }
        }

        public void init(IWindowModel model, IWindowView view) {
            _model = (ILotteryWindowModel)model;
        }
        
        public void destroy() {
        }

        public void onTakeClick() {
            _model.onTake();
        }
    }
}
