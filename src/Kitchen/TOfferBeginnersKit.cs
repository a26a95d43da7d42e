/*
 * Window type that joins the beginners kit offer model, view and presenter, adding no behavior.
 */
using Engine;

namespace Kitchen
{
    public class TOfferBeginnersKit : Window
	{
		public TOfferBeginnersKit(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
