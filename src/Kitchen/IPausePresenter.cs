/*
 * Marker presenter contract for the pause window, adding no members to IWindowPresenter.
 */
namespace Kitchen
{
	using Engine;

	public interface IPausePresenter : IWindowPresenter
	{
	}
}
