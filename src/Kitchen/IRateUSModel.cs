/*
 * Observable model contract of the rate-us window: records the player's rating and closes.
 */
namespace Kitchen
{
	using Engine;

	public interface IRateUSModel : IWindowModel, IObservable
	{
		void close();
		void SetPlayerRateUS();
	}
}
