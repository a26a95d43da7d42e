/*
 * Stores the model cast in init and turns the close press into the model's close; init must run
 * before closePressed.
 */
namespace Kitchen
{
    public class NoConnectionPresenter : INoConnectionPresenter
    {
		INoConnectionModel _model;

		public INoConnectionModel model { get { return _model; } }

		public void init(Engine.IWindowModel model, Engine.IWindowView view)
		{
			_model = (INoConnectionModel) model;
		}

		public void destroy()
		{
		}

		public void closePressed()
		{
			_model.close();
		}
	}
}
