/*
 * Forwards each dev-console action to the model unchanged. The view passed to init is not kept, so
 * all behavior, including closing the window, lives in the model. init must run before any other
 * call, because every method uses the stored model.
 */
using Engine;
using Engine.Impl.UI.C;
using kitchenLib;
using UnityEngine;

namespace Kitchen {
	public class DevConsolePopupPresenter : IDevConsolePopupPresenter {
		private IDevConsolePopupModel _model;

		#region implemented abstract members of WindowPresenter

		public void init(IWindowModel model, IWindowView view) {
			this._model = (IDevConsolePopupModel)model;
		}

		#endregion

		public void closePressed() {
			_model.close();
		}

		public void addResource(string kind) {
			_model.addResource(kind);
		}

		public void winPressed() {
			_model.win();
		}

		public void losePressed() {
			_model.lose();
		}

		public void copyProgress() {
			this._model.copyProgressToClipboard();
		}

		public void changeTutorialState(bool state) {
			_model.changeTutorialState(state);
		}

		public void setActiveHost(string name) {
			_model.setActiveHost(name);
		}

		public void addAsTester() {
			this._model.addAsTester();
		}

		public void setResource(string kind) { 
			_model.setResource(kind);
		}

		public void destroy() {
		}

	}
}
