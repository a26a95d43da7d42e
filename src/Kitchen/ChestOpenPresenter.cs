/*
 * Forwards the chest window's close and share actions to the model and exposes the model and view
 * stored by init.
 */
using Engine;
using Left;
using Games.Endless;

namespace Kitchen {
	public class ChestOpenPresenter : IChestOpenPresenter {
		IChestOpenModel _model;
		ChestOpenView _view;

		public IChestOpenModel model {
			get { return _model; }
		}

		public ChestOpenView view {
			get { return _view; }
		}

		public void init(IWindowModel model, IWindowView view) {
			_model = (IChestOpenModel)model;
			_view = (ChestOpenView)view;
		}

		public void closePressed() {
			_model.close();
		}

		public void shareResult() {
			_model.shareResult();
		}

		public void destroy() {

		}
	}
}
