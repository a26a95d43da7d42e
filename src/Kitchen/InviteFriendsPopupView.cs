/*
 * View for the invite popup that forwards its close and receive button presses to the presenter it
 * was given. That presenter must be an InviteFriendsPopupPresenter, or init's cast throws.
 */
using Engine;
using UnityEngine;

namespace Kitchen
{
    public class InviteFriendsPopupView : MonoBehaviour, IWindowView
    {
        private InviteFriendsPopupPresenter _presenter;

        public GameObject getGameObject()
        {
            return this.gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (InviteFriendsPopupPresenter)presenter;
        }

        public void closePressed()
        {
            _presenter.closePressed();
        }

        public void receivePressed()
        {
            _presenter.receivePressed();
        }
    }
}
