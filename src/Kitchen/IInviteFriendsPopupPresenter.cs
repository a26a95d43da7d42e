/*
 * Marker contract for the invite friends presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IInviteFriendsPopupPresenter : IWindowPresenter
	{
	}
}
