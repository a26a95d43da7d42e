/*
 * Presenter for the comics window that keeps the model from init and forwards close requests to
 * it.
 */
using Engine;

namespace Kitchen
{
	public class ComicsPresenter: IComicsPresenter
	{

		private IComicsModel _model;
		public IComicsModel model { get { return _model; } }

		

		public void destroy() {
			
		}
		public void init(IWindowModel model, IWindowView view)
		{
			_model = (IComicsModel)model;
		}

		public void close()
		{
			_model.close();
		}
	}
}
