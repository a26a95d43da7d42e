/*
 * Presenter for the continuation window that keeps the model from init and forwards buy and close
 * presses to it.
 */
using Engine;

namespace Kitchen
{
	public class TContinuationPresenter: ITContinuationPresenter
	{

		private ITContinuationModel _model;
		public ITContinuationModel model { get { return _model; } }


		public void init(IWindowModel model, IWindowView view) {
			_model = (ITContinuationModel)model;
		}
		
		public void buyPressed() {
			_model.buy();
		}

		public void closePressed() {
			_model.close();
		}

		public void destroy() {
			
		}

	}
}
