/*
 * Lottery view: init keeps the presenter as the concrete LotteryWindowPresenter, and Start gives
 * the ticket its click callback and the injected server facade.
 */
using Engine;
using Net;
using UnityEngine;
using Zenject;

namespace Kitchen {
    public class LotteryWindowView : MonoBehaviour, IWindowView {
        LotteryWindowPresenter _presenter;
        [SerializeField] private LotteryTicket _ticket;
        [Inject] private readonly IServerFacade _serverFacade;

        public GameObject getGameObject() {
            return base.gameObject;
        }

        public void init(IWindowPresenter presenter) {
            _presenter = (LotteryWindowPresenter)presenter;
        }
        void Start() {
            _ticket.init(onTicketClick, _serverFacade);
        }

        public void onTicketClick(double value) {
            
        }

        /// <summary>
        /// The take button calls this, so the presenter from init must already be set.
        /// </summary>
        public void onTakeClick() {
            _presenter.onTakeClick();
        }
    }
}
