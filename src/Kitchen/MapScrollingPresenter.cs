/*
 * Presenter of the map chapter list: casts its model in init and forwards the go-to-floor and
 * close presses from the view's cards and cross.
 */
namespace Kitchen
{
	using Engine;

	public class MapScrollingPresenter : IWindowPresenter
	{
		public MapScrollingModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (MapScrollingModel)model;
		}

		public void goToPressed(int floor)
		{
			model.goToFloor(floor);
		}

		public void closePressed()
		{
			model.close();
		}

		public void destroy() { }
	}
}
