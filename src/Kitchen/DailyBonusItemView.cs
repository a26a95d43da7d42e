/*
 * Draws one day cell of the daily bonus strip: the day label, an "X"+count reward label and the
 * reward sprite. Only the cell whose dayId equals currentDay shows the active frame and default
 * material. Every other cell shows the inactive frame and gray material.
 */
using app;

using itemsLib;

using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    internal class DailyBonusItemView : MonoBehaviour
    {
        [SerializeField]
        private Text _dayText;
        [SerializeField]
        private Image _rewardImg;
        [SerializeField]
        private Text _rewardCounterText;
        [SerializeField]
        private Image _dayActive;
        [SerializeField]
        private Image _dayNotActive;

        [SerializeField]
        private Material _defaultColorMat;
        [SerializeField]
        private Material _grayColorMat;

        public void setData(DailyBonusItemData model, int currentDay)
        {
            _dayText.text          = app.Game.instance.getText("DAILY_DAY") + " " + model.dayId;
            _rewardCounterText.text = "X" + model.dayItemCount;
            _rewardImg.sprite      = model.dayItemSprite;

            // For example, with currentDay 3 only the cell whose dayId is 3 is active, and all
            // others are grayed.
            bool isActive = currentDay == model.dayId;
            _dayActive.gameObject.SetActive(isActive);
            _dayNotActive.gameObject.SetActive(!isActive);

            setComponentsState(isActive);
        }

        private void setComponentsState(bool isActive)
        {
            // The same material choice goes on the label, icon and counter so that the whole cell
            // grays out together.
            _dayText.material = isActive ? _defaultColorMat : _grayColorMat;
            _rewardImg.material = isActive ? _defaultColorMat : _grayColorMat;
            _rewardCounterText.material = isActive ? _defaultColorMat : _grayColorMat;
        }
    }
}
