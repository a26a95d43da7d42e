/*
 * Marker presenter contract for the all-friends list window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ITAllFriendsListPresenter : IWindowPresenter
	{
	}
}
