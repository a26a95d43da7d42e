/*
 * Contract for the energy purchase model: the needed-energy and price texts, the product ids, and
 * the buy, ask-friends, login and close actions.
 */
namespace Kitchen
{
	using Engine;
	using System.Collections.Generic;

	public interface IBuyEnergyModel : IWindowModel, IObservable
	{
		string needEnergy { get; }
		string priceEnergy { get; }
		List<string> idSet { get; }
		bool closeWin { get; set; }
		void close(bool isCanceled);
		void onBuyEnergy();
		void onAskFriends();
		void fbLogin();
		void buyUnlimitedPack(string purchseId);
		void onBuyReal(string purchseId);
	}
}
