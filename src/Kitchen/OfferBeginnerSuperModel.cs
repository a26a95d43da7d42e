namespace Kitchen
{
	using Engine;
	using Purchases;

	/// <summary>
	/// The super beginner's set offer (1016); levelWin is the level the server gave for it ("ls").
	/// </summary>
	public class OfferBeginnerSuperModel : OfferBeginnersKitModel
	{
		public new static int levelWin;

		public OfferBeginnerSuperModel(IUIManager uiManager, IPurchasesManager purchasesManager) : base(uiManager, purchasesManager)
		{
		}
	}
}
