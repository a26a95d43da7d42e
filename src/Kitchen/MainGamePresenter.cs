/*
 * Connects the main game window's model and view: view actions such as pause and level results are
 * forwarded to the model, and model changes return through OnModelChanged, where only the
 * startData key makes the view build the kitchen.
 */
using Engine;
using kitchenLib;
using Zenject;

namespace Kitchen {
	public class MainGamePresenter : IMainGamePresenter {
		IMainGameModel _model;
		IMainGameView _view;

		[Inject]
		ILog _log;

		public MainGamePresenter() {
		}

		//region IObservable implementation
		public System.Action<string, object, object> OnChanged { get; set; }
		//endregion

		public void init(IWindowModel model, IWindowView view) {
			// These casts throw if the window is assembled with other model or view types.
			_model = (IMainGameModel)model;
			_view = (IMainGameView)view;
			_model.OnChanged += OnModelChanged;
		}

		public void pausePressed() {
			_model.pause();
		}

		public void setApplicationPause(bool pause) {
			_model.setApplicationPause(pause);
		}

		public void kitchenFinished(KitchenResult kitchenResult) {
			_model.kitchenFinished(kitchenResult);
		}

		void OnModelChanged(string field, object prevVal, object val) {
			if (string.IsNullOrEmpty(field))
				return;
			switch(field){
			case MainGameModel.field_startData:
				_view.showKitchen(_model.startData);
				break;
			}
		}

		public void destroy() {
			_model.OnChanged -= OnModelChanged;
		}
	}
}
