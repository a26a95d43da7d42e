namespace Kitchen
{
	using Engine;

	/// <summary>
	/// The messages inbox; isFromStack is set when the start windows stack opens it.
	/// </summary>
	public class MessageWindowModel : IWindowModel
	{
		private readonly IUIManager _uiManager;

		public MessageWindowModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public bool isFromStack { get; private set; }

		public void init() { }

		public void destroy() { }

		public void setData(bool isFromStack)
		{
			this.isFromStack = isFromStack;
		}

		/// <summary>
		/// Closes with the level of the unlock the player answered, or the value the view passes.
		/// </summary>
		public void close(int level)
		{
			_uiManager.closeWindow(this, level);
		}
	}
}
