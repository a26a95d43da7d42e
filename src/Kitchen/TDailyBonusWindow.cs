/*
 * Joins the daily bonus model, view and presenter into one engine window.
 */
using Engine;
using Engine.Impl.UI.C;

namespace Kitchen
{
	public class TDailyBonusWindow : Window {
		public TDailyBonusWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
