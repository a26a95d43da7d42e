/*
 * Contract for the comics window model, which only needs closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IComicsModel : IWindowModel
	{
		void close();
	}
}
