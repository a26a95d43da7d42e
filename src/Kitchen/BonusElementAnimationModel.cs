namespace Kitchen
{
	using System.Xml;
	using Engine;

	/// <summary>
	/// The booster or bonus items whose animation plays; closing hands the items back.
	/// </summary>
	public class BonusElementAnimationModel : IWindowModel, IObservable
	{
		public const string field_items = "items";

		private readonly IUIManager _uiManager;

		public BonusElementAnimationModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public System.Action<string, object, object> OnChanged { get; set; }

		public XmlNode[] items { get; private set; }

		public void init() { }

		public void destroy() { }

		public void setData(XmlNode[] items)
		{
			var old = this.items;
			this.items = items;
			this.safeCall(OnChanged, field_items, old, items);
		}

		public void close()
		{
			_uiManager.closeWindow(this, items);
		}
	}
}
