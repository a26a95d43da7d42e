using Engine;
using Engine.Localization;
using Models;
using Xmls;

namespace PopupManagers
{
    /// <summary>
    /// What a popup's logic works with: the player, the window manager, game.xml and the texts.
    /// </summary>
    public class PopupActors
    {
        public IMUser user;
        public IUIManager uiManager;
        public GameXmlWrapper gameXML;
        public ILocalization localization;
    }
}
