/*
 * Lottery window that passes its model, view and presenter to the base Window.
 */
using Engine;

namespace Kitchen {
    public class LotteryWindow : Window {
        public LotteryWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
        }
    }
}
