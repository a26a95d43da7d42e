/*
 * Handles the lottery fish exchange. onExchange sends the request through the server facade, and
 * both callbacks close this window. On success it also clears the user's needExchange flag, frees
 * the lottery icon and opens the lottery window.
 */
using System;
using Engine;
using kitchenLib;
using Net;
using UnityEngine;
using Zenject;

namespace Kitchen
{
    public class LotteryExchangeWindowModel : ILotteryExchangeWindowModel
    {
        [Inject] private readonly IUIManager _uiManager;
        [Inject] readonly IServerFacade _serverFacade;
        [Inject] private readonly ILog _log;

        public Action<string, object, object> OnChanged { get; set; }

        public LotteryExchangeWindowModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public void init()
        {
        }

        public void destroy()
        {
        }

        public void close()
        {
            _uiManager.closeWindow(this);
        }

        public void onExchange()
        {
            _serverFacade.exchangeLotteryFish(onExchangeCompleted, onErrorExchange);
        }

        private void onErrorExchange(object data = null)
        {
            _log.logFormat("EXCHANGE LOTTERY FISH ERROR");
            // A failed exchange is only logged and the window closed; the needExchange flag and
            // the icon stay as they were.
            _uiManager.closeWindow(this);
        }

        private void onExchangeCompleted(object data = null)
        {
            _uiManager.closeWindow(this);
            app.Game.instance.user.lotteryModel.needExchange = false;
            LotteryIcon.instance.free();
            _uiManager.showWindow(typeof(LotteryWindow), 4);
        }
    }
}
