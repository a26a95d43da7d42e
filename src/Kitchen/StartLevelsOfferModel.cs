namespace Kitchen
{
	using System.Xml;
	using Engine;
	using Purchases;

	/// <summary>
	/// Start-level offer (1004): the caller hands over its payment; once bought it is not offered
	/// again until the server sends it anew.
	/// </summary>
	public class StartLevelsOfferModel : OfferBeginnersKitModel
	{
		public static bool unavailableAfterBuying;

		public StartLevelsOfferModel(IUIManager uiManager, IPurchasesManager purchasesManager) : base(uiManager, purchasesManager)
		{
		}

		public XmlNode payment { get; private set; }

		public void setData(XmlNode payment)
		{
			this.payment = payment;
		}

		public override void buy(string purchaseId)
		{
			base.buy(purchaseId);
			unavailableAfterBuying = true;
		}
	}
}
