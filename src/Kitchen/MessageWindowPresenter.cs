/*
 * Message window presenter: casts its model in init and passes the level number from the close
 * press through to the model.
 */
namespace Kitchen
{
	using Engine;

	public class MessageWindowPresenter : IMessageWindowPresenter
	{
		public MessageWindowModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (MessageWindowModel)model;
		}

		public void destroy() { }

		public void closePressed(int level)
		{
			model.close(level);
		}
	}
}
