/*
 * Contract for the daily bonus model: closing, or receiving with optional sharing.
 */
namespace Kitchen
{
	using Engine;

	public interface IDailyBonusModel : IWindowModel, IObservable
	{
		void close();
		void receive(bool isShare);
	}
}
