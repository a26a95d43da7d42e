/*
 * Presenter for the blockpost window: close cancels, earn shows the win tasks window, and buy pays
 * for the model's post.
 */
using System;
using app;
using Engine;

namespace Kitchen {
    // Presenter implementation
	public class StopBlockpostPresenter: IStopBlockpostPresenter {
        private IStopBlockpostModel _model = null;

        public StopBlockpostPresenter() {}

        public IStopBlockpostModel Model
        {
            get { return _model; }
        }

        public void init(IWindowModel model, IWindowView view)
        {
            _model = (IStopBlockpostModel)model;
        }

        public void destroy() {
            
        }

        public void closePressed()
        {
            _model.close(true);
        }

        public void buyPressed(Action<bool> OnResult)
        {
            // On success the model closes and opens the post window, on failure it closes as
            // cancelled; either way the caller gets the result.
            Game.instance.byePost(_model.PostData, delegate(bool result)
            {
                if (result) _model.OpenPost(); 
                else _model.close(true);
                OnResult(result);
            });
        }

        public void earnPressed()
        {
            _model.ShowWinTasks();
        }
    }
}
