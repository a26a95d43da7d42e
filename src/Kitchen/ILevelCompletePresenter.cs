/*
 * Marker contract for the level complete presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ILevelCompletePresenter : IWindowPresenter
	{
	}
}
