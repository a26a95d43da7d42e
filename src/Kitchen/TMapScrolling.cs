/*
 * Declares a Window subclass whose constructor only passes its model, view and presenter to the
 * base.
 */
using Engine;

namespace Kitchen
{
    public class TMapScrolling : Window
    {
        public TMapScrolling(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
        {
        }
    }
}
