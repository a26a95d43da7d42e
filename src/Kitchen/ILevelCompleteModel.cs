/*
 * Contract for the level complete model, which only needs closing.
 */
namespace Kitchen
{
	using Engine;

	public interface ILevelCompleteModel : IWindowModel
	{
		void close();
	}
}
