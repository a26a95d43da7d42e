/*
 * Shows the state of the lottery exchange. On Start it registers its timer text with the lottery
 * timer helper, which closes the window when it calls back. It then switches the layout on whether
 * enough fish have been collected: when complete, it shows the exchange button and the done text;
 * otherwise it shows the close button and the current fish count.
 */
using app;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using utils;

namespace Kitchen
{
    public class LotteryExchangeWindowView : MonoBehaviour, IWindowView
    {
        private LotteryExchangeWindowPresenter _presenter;

        [SerializeField] Button _exchangeBtn;
        [SerializeField] Button _closeBtn;
        [SerializeField] Text _timerTF;
        [SerializeField] Text _countTF;
        [SerializeField] Text _doneTF;
        [SerializeField] Text _descrTextTF;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (LotteryExchangeWindowPresenter) presenter;
        }

        void Start()
        {
            // closePressed is passed as the callback, so the helper closes the window through the
            // presenter when it invokes it.
            Game.instance.user.lotteryModel.timerHelper.addData(TimeHelperType.LotteryExchangeHelper, _timerTF,
                closePressed);

            bool completed = Game.instance.user.lotteryModel.completed();

            _exchangeBtn.gameObject.SetActive(completed);
            _closeBtn.gameObject.SetActive(!completed);
            // The description always shows the needed fish count, built by StringUtils from the
            // key and that number.
            _descrTextTF.text =
                StringUtils.getTextWithEndingOvA("LOTTERY_EXCHANGE_DESCRIPTION",
                    Game.instance.user.lotteryModel.needFish);
            _doneTF.text = completed ? Game.instance.getText("LOTTERY_EXCHANGE_COMPLETED") : string.Empty;
            _countTF.text = completed
                ? string.Empty
                : StringUtils.getTextWithEndingOvA("LOTTERY_EXCHANGE_COUNT",
                    Game.instance.user.lotteryModel.currentFish);
        }

        public void onExchangeClick()
        {
            _presenter.onExchangeClick();
        }

        public void closePressed()
        {
            _presenter.closePressed();
        }
    }
}
