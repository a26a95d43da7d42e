using Kitchen;
using Models;
using UnityEngine.UI;

namespace Customization.restaurant
{
    /// <summary>
    /// How this edition scrolls the main menu's map (MainMenuCustomizer).
    /// </summary>
    public interface IMainMenuCustomizer
    {
        float getMapNormalizedPosition(ScrollRect mapContainer);

        void scrollMap(ScrollMapDirection scrollDirection, int activeFloorIndex, ScrollRect mapContainer, IMainMenuPresenter presenter, TPlayer player, IMUser user);
    }
}
