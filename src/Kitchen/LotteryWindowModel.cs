/*
 * Lottery window model: onTake opens the bank through BankModel.show and then closes this window
 * via the UI manager; init and destroy do nothing.
 */
using System;
using Engine;
using Net;

namespace Kitchen {
    public interface ILotteryWindowModel : IWindowModel, IObservable {
        void onTake();
    }

    public class LotteryWindowModel : ILotteryWindowModel {
        private readonly IUIManager _uiManager;
        private readonly IServerFacade _serverFacade;

        public LotteryWindowModel(IUIManager uiManager) {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged {
            get; set;
        }

        public void init() {
        }

        public void destroy() {
        }

        public void onTake() {
            BankModel.show(true, _uiManager, -1, _serverFacade);
            _uiManager.closeWindow(this, null);
        }
    }
}
