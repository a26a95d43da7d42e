/*
 * Contract for the invite friends popup model: receiving and closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IInviteFriendsPopupModel : IWindowModel
	{
		void receive();
		void close();
	}
}
