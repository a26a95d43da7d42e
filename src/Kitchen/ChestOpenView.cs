/*
 * View of the chest-opening window. It shows the share toggle only to a logged-in social user.
 * When the window is closed through the next button with sharing chosen, it asks the presenter to
 * share and then to close.
 */
using Engine;
using Server;
using Social;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace Kitchen
{
    public class ChestOpenView : MonoBehaviour,IWindowView
    {

        [Inject] readonly ISocialManager _social;
        [SerializeField] Toggle _shareToggle;

        ChestOpenPresenter _presenter;


        public ChestOpenView()
        {
        }


        public GameObject getGameObject()
        {
            return gameObject;
        }


        public void init(IWindowPresenter presenter)
        {
            _presenter = (ChestOpenPresenter)presenter;
            _shareToggle.gameObject.SetActive(_social.isLoggedIn);
        }

        public void closePressed(bool isNext) {
            // Login is checked again here, since the session may have ended while the window was
            // open.
            if (isNext && _shareToggle.isOn && _social.isLoggedIn)
            {
                _presenter.shareResult();
            }
            _presenter.closePressed();
        }

    }


}
