/*
 * Contract for the level goals model, which only needs closing.
 */
namespace Kitchen
{
	using Engine;

	public interface ILevelGoalsModel : IWindowModel
	{
		void close();
	}
}
