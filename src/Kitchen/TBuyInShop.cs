/*
 * Shop window type; passes its model, view and presenter unchanged to the Window base.
 */
using Engine;

namespace Kitchen
{
    public class TBuyInShop : Window
    {
        public TBuyInShop
        (
            IWindowModel model,
            IWindowView view,
            IWindowPresenter presenter
		)
		: base(model, view, presenter)
        { }
    }
}
