/*
 * Contract for the item purchase model: premium buy, buy, ask and close.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyItemModel : IWindowModel, IObservable
	{
		void buyPremium();
		void buy();
		void ask();
		void close();
	}
}
