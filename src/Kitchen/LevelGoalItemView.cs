/*
 * Shows one goal line on the level screen, with an icon and a localized description taken from the
 * current kitchen level. setData must run before Start, which picks one goal kind by priority. A
 * required line always shows the gold needed for the first star. Otherwise a time limit wins when
 * there are no essential dishes, then the number of guests that may be lost, then the essential
 * dishes. If none applies, the line hides itself. Each branch turns on only its own icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Engine.Localization;
using app;
using itemsLib;
using kitchenLib.uiLib;
using utils;


namespace Kitchen
{
    public class LevelGoalItemView : MonoBehaviour
    {
        public Image goldImage;
        public Image guestsImage;
        public Image timeImage;
        public Image containerImage;
        public Text descriptionText;

        private bool _isRequired;

        [Zenject.Inject] private ILocalization _localization;
        [Zenject.Inject] private ILibrary _library;

        public void setData(bool isRequired)
        {
            _isRequired = isRequired;
        }

        private void Start()
        {
            // Missing level XML or location data counts as 0, which turns off the time goal and
            // shows 0 gold.
            int time = kitchenLib.TKitchen.instance.locXML != null ? XmlDataAdapter.attrAsInt(kitchenLib.TKitchen.instance.locXML, "time") : 0;
            int goldCount = kitchenLib.TKitchen.instance.loc != null ? kitchenLib.TKitchen.instance.loc.location.goldForStar1 : 0;
            int essentialDishes = kitchenLib.TKitchen.instance.essentialDishNeed;
            int possibleToLose = kitchenLib.TKitchen.instance.possibleToLose;

            if (_isRequired)
            {
                goldImage.gameObject.SetActive(true);
                guestsImage.gameObject.SetActive(false);
                timeImage.gameObject.SetActive(false);
                containerImage.gameObject.SetActive(false);
                descriptionText.text = _localization["LVL_GOALS_GOLD"] + goldCount;
            }
            else 
            if (time > 0 && essentialDishes < 1)
            {
                // time / 60 and time % 60 give m:ss with a padded remainder. For example, 125
                // shows "2:05" and 610 shows "10:10".
                string buf = (time/60) + ":";
                buf += (time % 60 >= 10) ? ((time % 60).ToString()) : ("0" + (time % 60));

                goldImage.gameObject.SetActive(false);
                guestsImage.gameObject.SetActive(false);
                timeImage.gameObject.SetActive(true);
                containerImage.gameObject.SetActive(false);
                descriptionText.text = _localization["LVL_GOALS_TIME"] + buf;
            }
            else
            if (possibleToLose > 0)
            {
                // Example: 3 guests gives the GUEST text, then "3", then GUEST_N. Exactly 1 uses
                // GUEST_1.
                string str = possibleToLose == 1 ? _localization["LVL_GOALS_GUEST_1"] : _localization["LVL_GOALS_GUEST_N"];

                goldImage.gameObject.SetActive(false);
                guestsImage.gameObject.SetActive(true);
                timeImage.gameObject.SetActive(false);
                containerImage.gameObject.SetActive(false);
                descriptionText.text = _localization["LVL_GOALS_GUEST"] + possibleToLose + str;
            }
            else
            if (essentialDishes > 0)
            {
                // One dish uses the DISH_1 text, 2 to 4 use DISH_2 and more than 4 use DISH_N.
                string str = essentialDishes > 1 ? _localization["LVL_GOALS_DISH_2"] : _localization["LVL_GOALS_DISH_1"];
                str = essentialDishes > 4 ? _localization["LVL_GOALS_DISH_N"] : str;

                goldImage.gameObject.SetActive(false);
                guestsImage.gameObject.SetActive(false);
                timeImage.gameObject.SetActive(false);
                containerImage.gameObject.SetActive(true);
                descriptionText.text = _localization["LVL_GOALS_DISH"] + essentialDishes + str;
                
                // The icon comes from the pic attribute of the game XML item whose id equals
                // essentialDishId. That name is loaded as a sprite from the library.
                var itemName = XmlDataAdapter.attrAsString(
                    XmlDataAdapter.findChild(
                        app.Game.instance.gameXML["items"],
                        y => XmlDataAdapter.attrAsInt(y, "id") == kitchenLib.TKitchen.instance.essentialDishId),
                    "pic");
                containerImage.sprite =
                    ItemIcon.getIcon(_library.createObject<Sprite>(itemName));
            }
            else
            {
                // For example, a line that is not required, has no time limit, no guests to lose
                // and no essential dishes is hidden.
                gameObject.SetActive(false);
            }
        }
    }
}
