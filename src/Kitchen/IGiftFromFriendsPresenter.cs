/*
 * Friends' gift presenter contract; every member comes from ITourneyGiftGeneralPresenter.
 */
namespace Kitchen
{
	using Engine;

	public interface IGiftFromFriendsPresenter : ITourneyGiftGeneralPresenter
	{
	}
}
