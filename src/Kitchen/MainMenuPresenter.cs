/*
 * Main menu presenter: it keeps the model cast in init and holds the map scroll direction that the
 * view sets and reads every frame. It also routes shop presses to the model.
 */
namespace Kitchen
{
	using Engine;

	public class MainMenuPresenter : IMainMenuPresenter
	{
		public IMainMenuModel model { get; private set; }

		/// <summary>
		/// MainMenuView sets this value; None means the map stays where it is.
		/// </summary>
		public ScrollMapDirection scrollDirection { get; set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (IMainMenuModel)model;
		}

		public void destroy() { }

		public void shopPressed()
		{
			model.openShop();
		}
	}
}
