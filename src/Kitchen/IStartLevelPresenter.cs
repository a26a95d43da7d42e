/*
 * Presenter contract that StartLevelView talks to: it exposes the model the view reads in Start
 * and handles the play, shop, invite, connect, recipe and close presses.
 */
namespace Kitchen
{
	using System.Xml;
	using Engine;

	public interface IStartLevelPresenter : IWindowPresenter
	{
		IStartLevelModel model { get; }
		void playPressed(XmlNode[] boosters, XmlNode[] premium);
		void shopPressed();
		void invitePressed();
		void connectPressed();
		void tryRecipePressed(XmlNode model);
		void closePressed();
	}
}
