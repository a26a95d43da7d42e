/*
 * Connects the start screen model to its view: init casts both and sets ModelChanged as the
 * model's OnChanged, and the button methods forward to the model.
 */
using app;
using Engine;

namespace Kitchen {
    // Presenter implementation
	public class StartScreenPresenter: IStartScreenPresenter {
        private IStartScreenModel _model = null;
        private StartScreenView _view = null;

        public StartScreenPresenter() {}

        public IStartScreenModel model {
            get { return _model; }
        }

        public StartScreenView view {
            get { return _view; }
        }

        public void init(IWindowModel model, IWindowView view) {
            _model = (IStartScreenModel) model;
            // Assignment replaces any handler already set on the model.
            _model.OnChanged = ModelChanged;
            _view = (StartScreenView)view;
        }

        public bool IsLoggedIn() {
            return _model.IsLoggedIn();
        }

        private void ModelChanged(string action, object data, object obj2) {
            // Only the two actions carrying a bool are routed to the view; other actions,
            // including loggedStatus changes, are ignored.
            switch (action) {
                case "userLoginChanged":
                    _view.UpdateFBLogButtonState((bool)data);
                    break;
                case "toggleButtonsInteractibility":
                    _view.ToggleButtonsInteractability((bool)data);
                    break;
                default: break;
            }
        }
        public void destroy() {}

        public void StartGame() {
            _model.startGame();
        }

        public void LogIn() {
            _model.LogIn();
        }

        public void LogOut() {
            _model.LogOut();
        }
    }
}
