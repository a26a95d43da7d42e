namespace Kitchen
{
	using System;
	using Engine;
	using Purchases;

	/// <summary>
	/// Beginner's kit offer: buying goes to the store; levelWin is the level the server gave for
	/// the offer ("ls").
	/// </summary>
	public class OfferBeginnersKitModel : IOfferBeginnersKitModel
	{
		public static int levelWin;

		private readonly IUIManager _uiManager;
		private readonly IPurchasesManager _purchasesManager;

		public OfferBeginnersKitModel(IUIManager uiManager, IPurchasesManager purchasesManager)
		{
			_uiManager = uiManager;
			_purchasesManager = purchasesManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public void init() { }

		public void destroy() { }

		public virtual void buy(string purchaseId)
		{
			_purchasesManager.Buy(purchaseId);
		}

		public void close(bool isCanceled)
		{
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}
	}
}
