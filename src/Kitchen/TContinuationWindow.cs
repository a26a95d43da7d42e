/*
 * Window that joins the continuation model, view and presenter.
 */
using Engine;

namespace Kitchen
{
	public class TContinuationWindow: Window
	{

		public TContinuationWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter): base(model, view, presenter) {

		}

	}
}
