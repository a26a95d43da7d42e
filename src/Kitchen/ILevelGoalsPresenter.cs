/*
 * Contract for the level goals presenter, which exposes a close call.
 */
namespace Kitchen
{
	using Engine;

	public interface ILevelGoalsPresenter : IWindowPresenter
	{
		void close();
	}
}
