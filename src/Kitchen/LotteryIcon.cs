/*
 * Scene-wide lottery icon, reached through the static instance that Awake sets. It starts hidden.
 * initialize shows it only once, and only while TUpPanel.instance exists, and hooks its timer text
 * to the lottery timer helper. free hides it, marks the lottery inactive and clears instance.
 */
using app;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    public class LotteryIcon : MonoBehaviour
    {
        public static LotteryIcon instance;

        [Inject] private readonly IUIManager _uiManager;

        [SerializeField] private Text _timer;
        [SerializeField] private GameObject _icon;

        private bool _alredyCreate;

        void Awake()
        {
            _icon.gameObject.SetActive(false);
            _timer.gameObject.SetActive(false);

            instance = this;
        }

        public void initialize()
        {
            // _alredyCreate lets only the first successful initialize register the timer.
            if (!_alredyCreate && TUpPanel.instance)
            {
                _alredyCreate = true;
                _icon.gameObject.SetActive(true);
                _timer.gameObject.SetActive(true);
                Game.instance.user.lotteryModel.timerHelper.addData(TimeHelperType.LotteryIconHelper, _timer,
                    new System.Action(destroyWin));
            }
        }

        public void onClick()
        {
            _uiManager.showWindow(typeof(LotteryExchangeWindow));
        }

        public void destroyWin()
        {
            free();
        }

        public void free()
        {
            // After the first free, instance is null, so later calls do nothing.
            if (instance)
            {
                _timer.gameObject.SetActive(false);
                _icon.gameObject.SetActive(false);
                Game.instance.user.lotteryModel.active = false;
                instance = null;
            }
        }
    }
}
