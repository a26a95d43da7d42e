/*
 * Marker presenter contract for the tutorial-complete window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ITutorialCompletePresenter : IWindowPresenter
	{
	}
}
