/*
 * Settings model contract: login state, plus connect, language, community, support, privacy, terms
 * and close actions.
 */
namespace Kitchen
{
	using Engine;

	public interface ISettingsWindowModel : IWindowModel
	{
		bool isLoggedIn();
		void connect();
		void close();
		void chooseLang();
		void goCommunity();
		void goSupport();
		void showPrivacy();
		void showTerms();
	}
}
