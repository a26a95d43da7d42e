using System;
using Engine;
using Engine.Localization;
using Models;
using Xmls;

namespace PopupManagers
{
    /// <summary>
    /// Holds the popup actors (set by Init and InitUser) and hands them to each popup's logic.
    /// </summary>
    public class ShowPopupManager : IShowPopupManager
    {
        private readonly PopupActors _actors = new PopupActors();

        public void Init(IUIManager uiManager, GameXmlWrapper gameXML, ILocalization localization)
        {
            _actors.uiManager = uiManager;
            _actors.gameXML = gameXML;
            _actors.localization = localization;
        }

        public void InitUser(IMUser user)
        {
            _actors.user = user;
        }

        public void ShowRateUS(int locationID)
        {
            new Kitchen.RateUSPopup(_actors, locationID);
        }

        public void Show1010(Kitchen.StartKitchenData data, Action close)
        {
            new ShowAction1010(_actors, data, close);
        }
    }
}
