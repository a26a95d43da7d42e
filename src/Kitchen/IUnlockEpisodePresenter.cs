/*
 * Marker presenter contract for the unlock-episode window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IUnlockEpisodePresenter : IWindowPresenter
	{
	}
}
