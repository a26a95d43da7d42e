/*
 * Holds the bonus animation's model for the view and passes the view's close request on to that
 * model.
 */
namespace Kitchen
{
	using Engine;

	public class BonusElementAnimationPresenter : IWindowPresenter
	{
		public BonusElementAnimationModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (BonusElementAnimationModel)model;
		}

		public void destroy() { }

		public void closePressed()
		{
			model.close();
		}
	}
}
