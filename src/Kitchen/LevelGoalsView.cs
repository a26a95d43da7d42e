/*
 * Shows the level goals panel. On Start it fills the required and the additional goal items, then
 * closes through the presenter after 2.5 seconds, or earlier if the panel is clicked. energyPrice
 * formats the current location's energy attribute as a negative string.
 */
using System.Collections;
using Engine;
using kitchenLib;
using UnityEngine;
using utils;

namespace Kitchen
{
    public class LevelGoalsView : MonoBehaviour, IWindowView
    {
        [SerializeField] private GameObject _levelGoalItemRequired;
        [SerializeField] private GameObject _levelGoalItemAdditional;

        private ILevelGoalsPresenter _presenter;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (ILevelGoalsPresenter) presenter;
        }

        public void onPanelClick()
        {
            _presenter.close();
        }

        void Start()
        {
            initItem(_levelGoalItemRequired, true);
            initItem(_levelGoalItemAdditional);
            StartCoroutine(autoClose());
        }

        private void initItem(GameObject gameObject, bool isRequired = false)
        {
            // Each slot's GameObject must carry a LevelGoalItemView; the flag tells the item
            // whether it is the required goal.
            var itemView = gameObject.GetComponent<LevelGoalItemView>();
            itemView.setData(isRequired);
        }

        private IEnumerator autoClose(float delay = 2.5f)
        {
            yield return new WaitForSeconds(delay);
            _presenter.close();
        }

        public string energyPrice
        {
            get
            {
                // With no location node the value is 0, so the text reads "-0"; energy 5 gives
                // "-5".
                var value = TKitchen.instance.locXML != null ? XmlDataAdapter.attrAsInt(TKitchen.instance.locXML, "energy") : 0;
                return "-" + value;
            }
        }
    }
}
