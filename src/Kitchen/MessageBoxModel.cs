namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Message box whose texts the caller hands over in setData; the base of the fixed-text boxes.
	/// </summary>
	public class MessageBoxModel : IMessageBoxModel
	{
		private readonly IUIManager _uiManager;

		public MessageBoxModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public System.Action<string, object, object> OnChanged { get; set; }

		public bool disableClose { get; set; }
		public string title { get; private set; }
		public string text { get; private set; }
		public string closeButtonText { get; private set; }

		public virtual void init() { }

		public void destroy() { }

		public void setData(string title, string text, string button)
		{
			this.title = title;
			this.text = text;
			closeButtonText = button;
			this.safeCall(OnChanged, string.Empty, null, null);
		}

		public void close(bool isCanceled)
		{
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}
	}
}
