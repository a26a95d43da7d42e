namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Notice shown when the offerwall closes: its reward comes later.
	/// </summary>
	public class AdOfferWallClosePopupModel : IWindowModel
	{
		private readonly IUIManager _uiManager;

		public AdOfferWallClosePopupModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
