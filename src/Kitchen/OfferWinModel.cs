namespace Kitchen
{
	using System;
	using Engine;
	using LitJson;

	/// <summary>
	/// Offer of a message's offer action: the action data and the address of the offer assets.
	/// </summary>
	public class OfferWinModel : INoConnectionModel
	{
		private readonly IUIManager _uiManager;

		public OfferWinModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public JsonData offer { get; private set; }
		public string offerAssets { get; private set; }

		public void setData(JsonData offer, string offerAssets)
		{
			this.offer = offer;
			this.offerAssets = offerAssets;
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
