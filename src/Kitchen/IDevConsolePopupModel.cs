/*
 * Contract for the developer console model: resource edits, forced win or loss, progress copy, the
 * tutorial toggle, host choice and tester sign-up.
 */
namespace Kitchen
{
	using Engine;

	public interface IDevConsolePopupModel : IWindowModel, IObservable
	{
		void close();
		void addResource(string kind);
		void setResource(string kind);
		void win();
		void lose();
		void copyProgressToClipboard();
		void changeTutorialState(bool state);
		void setActiveHost(string name);
		void addAsTester();
	}
}
