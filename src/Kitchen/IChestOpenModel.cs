/*
 * Contract for the chest-opening model: closing and sharing the result.
 */
namespace Kitchen
{
	using Engine;

	public interface IChestOpenModel : IWindowModel, IObservable
	{
		void close();
		void shareResult();
	}
}
