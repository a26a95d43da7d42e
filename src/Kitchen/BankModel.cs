namespace Kitchen
{
	using System.Collections.Generic;
	using System.Xml;
	using Engine;
	using LitJson;
	using Net;
	using Purchases;
	using utils;
	using Zenject;

	/// <summary>
	/// The bank: the store packs of gold or of money (payment.xml type "gold" / "money"); a press buys
	/// the pack through the store and closes.
	/// </summary>
	public class BankModel : IBankModel, IObservable
	{
		public const string field_gold = "gold";

		private readonly IUIManager _uiManager;
		[Inject] private readonly IPurchasesManager _purchasesManager;
		[Inject] private readonly Xmls.PaymentsXmlWrapper _paymentsXml;

		/// <summary>
		/// Opens the bank on the gold tab or on the money tab.
		/// </summary>
		public static void show(bool gold, IUIManager uiManager, int layer, IServerFacade serverFacade)
		{
			uiManager.showWindow(typeof(TBank), layer, null).setData(gold);
		}

		public BankModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public System.Action<string, object, object> OnChanged { get; set; }

		public bool gold { get; private set; }

		public void init() { }

		public void destroy() { }

		public void setData(bool gold)
		{
			var old = this.gold;
			this.gold = gold;
			this.safeCall(OnChanged, field_gold, old, gold);
		}

		public List<XmlNode> items
		{
			get { return _paymentsXml.getPayments().FindAll(x => x.attrAsString("type") == (gold ? "gold" : "money")); }
		}

		/// <summary>
		/// The repeat-purchase bonus multiplier ("c" of offerBuyAgain), 1 when no such offer runs.
		/// </summary>
		public float factor
		{
			get
			{
				JsonData offer = app.Game.instance.user.offerBuyAgain;
				return offer != null && JsonDataAdapter.hasOwnProperty(offer, "c") ? float.Parse(offer["c"].ToString()) : 1f;
			}
		}

		public void buy(XmlNode item)
		{
			_purchasesManager.Buy(item.attrAsString("purchase_id"));
			close();
		}

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
