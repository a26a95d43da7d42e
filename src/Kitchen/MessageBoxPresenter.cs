namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Presenter of every message box: the button closes with "ok", the cross with "cancel"
	/// unless the model forbids closing.
	/// </summary>
	public class MessageBoxPresenter : IWindowPresenter
	{
		public IMessageBoxModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (IMessageBoxModel)model;
		}

		public void destroy() { }

		public void okPressed()
		{
			model.close(false);
		}

		public void closePressed()
		{
			if (!model.disableClose)
			{
				model.close(true);
			}
		}
	}
}
