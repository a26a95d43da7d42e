using app;
using Engine;

namespace Kitchen {
    // window class
	public class TStartScreenWindow : Window {
		
		// constructor:
		//		model - window model (model for the custom window logic)
		//		view - window view (view for the custom window graphics)
		//		presenter - presenter for this window type
		public TStartScreenWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter): base(model, view, presenter) {
			
		}
	}
}
