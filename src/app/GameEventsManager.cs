/*
 * Forwards selected game events to analytics trackers. The constructor subscribes to purchase
 * success, tutorial changes, social login and level completion, so tracking starts when the
 * container creates this object. Each handler filters its event and then calls the Adjust or
 * AppsFlyer controller.
 */
using Purchases;
using tutorialLib;
using analytics;
using Net;

namespace app {
    public class GameEventsManager : IGameEventsManager {
        private readonly IPurchasesManager _purchaseManager;
        private readonly TutorialManager _tutorialManager;
        private bool _firstPurchsePerDay;

        public static string TUTORIAL_FIRST_LEVEL_DONE = "tutorialFirstLevelDone";

        public GameEventsManager(IPurchasesManager purchaseManager, TutorialManager tutorialManager) {
            _purchaseManager = purchaseManager;
            (_purchaseManager as PurchasesManager).onPurchaseSucceeded.AddListener(onPurchaseDoneHandler);
            _tutorialManager = tutorialManager;
            _tutorialManager.OnChanged += onStepDone;
            Social.SocialManager.OnLogin += onLoginHandler;
            ServerFacade.OnLevenComplete += onLevelCompleteHandler;
        }

        /// <summary>
        /// Only a change whose type equals TUTORIAL_FIRST_LEVEL_DONE reports tutorial completion;
        /// stepId and the third argument are ignored.
        /// </summary>
        private void onStepDone(string type, object stepId, object arg3) {
            if (type == TUTORIAL_FIRST_LEVEL_DONE) {
                AdjustController.onTutorialComplete();
            }
        }

        /// <summary>
        /// Sandbox purchases are skipped. For real ones, the product's currency code and localized
        /// price, converted to double, are sent with a quantity of 1.
        /// </summary>
        private void onPurchaseDoneHandler(string productId, string transactionID, bool isSandbox) {

            if (isSandbox)
                return;

            string currencyCode = _purchaseManager.GetProduct(productId).metadata.isoCurrencyCode;
            double purchaseAmount = (double)_purchaseManager.GetProduct(productId).metadata.localizedPrice;

            AppsFlyerController.inAppPurchase(productId, currencyCode, purchaseAmount, 1);
        }

        private void onLoginHandler() {
            AdjustController.onLogin();
        }

        /// <summary>
        /// Only a level id of exactly 2 is reported, through thirdLevelCompleted.
        /// </summary>
        private void onLevelCompleteHandler(int levelId) {
            if (levelId == 2) AppsFlyerController.thirdLevelCompleted();
        }
    }
}
