using System;
using Engine;
using Engine.Localization;
using Models;
using Xmls;

namespace PopupManagers
{
    /// <summary>
    /// Runs the popups that follow a level: rate-us after a win, offer 1010 and the hint after a loss.
    /// </summary>
    public interface IShowPopupManager
    {
        void Init(IUIManager uiManager, GameXmlWrapper gameXML, ILocalization localization);
        void InitUser(IMUser user);
        void ShowRateUS(int locationID);
        void Show1010(Kitchen.StartKitchenData data, Action close);
    }
}
