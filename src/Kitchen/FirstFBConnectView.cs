/*
 * View for the first social-login window; it shows the reward granted for logging in and passes
 * close presses to the presenter.
 */
using Engine;
using kitchenLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    /// <summary>
    /// Window for connect user to fb
    /// </summary>
    public class FirstFBConnectView : MonoBehaviour, IWindowView
    {
        public Text RewardTxt;
        private IFirstFBConnectPresenter _presenter;

        [Zenject.Inject]
        private readonly app.ILibrary _library;

        public FirstFBConnectView()
        {
        }

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (IFirstFBConnectPresenter)presenter;

            // The reward comes from the game XML's device firstLogin node and the injected
            // library, and is shown with an x prefix, so a count of 50 reads "x50"; _library must
            // already be injected when init runs.
            SavePanelData pData = RewardCalculation.CalculateReward(app.Game.instance.gameXML["device"]["firstLogin"], _library);
            RewardTxt.text = "x" + pData.rewardCount;
        }

        public void closePressed()
        {
            _presenter.closePressed();
        }      
    }
}
