/*
 * Contract for the gift window model, which only needs closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IGiftWindowModel : IWindowModel
	{
		void close();
	}
}
