namespace Kitchen
{
	using System;
	using Engine;
	using shop;

	/// <summary>
	/// Notice that a shop device is at its top level: keeps the device the shop hands over.
	/// </summary>
	public class MaxItemModel : INoConnectionModel
	{
		private readonly IUIManager _uiManager;

		public MaxItemModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public TShopDevice device { get; private set; }

		public void setData(TShopDevice device)
		{
			this.device = device;
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
