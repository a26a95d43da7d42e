/*
 * Forwards close and shape clicks from the view to the model. init must run first, because it
 * stores the model that every other call uses.
 */
using DarkTonic.MasterAudio;
using Engine;
using Engine.Impl.UI.C;

namespace Kitchen {
	public class CookiesShapePresenter : ICookiesShapePresenter {
		private ICookiesShapeModel _model;

		public ICookiesShapeModel model {
			get { return _model; }
		}

		public void init(IWindowModel model, IWindowView view) {
			_model = (ICookiesShapeModel)model;
			
		}

		public void closePressed() {
			_model.close();
		}

		public void shapePressed(int prodId) {
			_model.shapeSelected(prodId);
		}

		public void destroy() {
		}
	}
}
