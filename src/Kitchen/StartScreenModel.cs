/*
 * Holds the start screen's login state and drives social login and logout. The label in
 * loggedStatus is recomputed from the social manager by IsLoggedIn, and its changes are reported
 * through OnChanged, which the presenter assigns. LogIn and LogOut report actions through
 * ModelUpdated as an action name plus a bool. close and startGame hand the model to the window
 * manager and the game.
 */
using System;
using app;
using Engine;
using Engine.Localization;
using Social;

namespace Kitchen {
    // Model implementation
    public class StartScreenModel: IStartScreenModel {
        private readonly IUIManager _uiManager;
        private readonly ISocialManager _socialManager;
        private readonly ILocalization _localization;
        private readonly ILog _log;

        /// <summary>
        /// Replaced by the localized label when the constructor calls IsLoggedIn.
        /// </summary>
        private string _loggedStatus = "LOGIN";

        // Constructor:
        //      link to the InGameWindow manager
        public StartScreenModel(IUIManager uiManager, ISocialManager socialManager, ILog log, ILocalization localization) {
            _uiManager = uiManager;
            _socialManager = socialManager;
            _log = log;
            _localization = localization;

            IsLoggedIn();
        }


#region properties

        // window error
        public string error {
            get;
            private set;
        }

        // set the action to trigger when there is a change in the model
        public Action<string, object, object> OnChanged {
            get;
            set;
        }

        public const string field_loggedStatus = "loggedStatus";

        // status of social user
        public string loggedStatus {
            get { return _loggedStatus; }
            // Raises OnChanged with the old and new label only when the value actually changes.
            set {
                if (_loggedStatus != value) {
                    var oldValue = _loggedStatus;
                    _loggedStatus = value;
                    WindowModelHelper.safeCall(OnChanged, field_loggedStatus, oldValue, _loggedStatus);
                }
            }
        }
#endregion

        public bool IsLoggedIn() {
            // The label names the action the button offers, so a logged-in user sees LOGOUT.
            loggedStatus = _socialManager.isLoggedIn ? _localization["LOGOUT"] : _localization["LOGIN"];

            return _socialManager.isLoggedIn;
        }

        public void LogIn() {

            // Buttons are disabled before the async login; on success the view re-enables them
            // when it handles userLoginChanged, on failure this callback re-enables them.
            ModelUpdated("toggleButtonsInteractibility", false);

            _socialManager.login(result => {
                if (result) {
                    ModelUpdated("userLoginChanged", true);
                }
                else {
                    _log.logError(" -- Cannot log in ! --");
                    ModelUpdated("toggleButtonsInteractibility", true);
                }
                IsLoggedIn();
            });
        }

        public void startGame() {
            Game.instance.showStartWindowClosed(this);
        }

        public void LogOut() {
            _socialManager.logout();
            ModelUpdated("userLoginChanged", false);
            loggedStatus = _localization["LOGIN"];
        }

        private void ModelUpdated(string action, object data = null) {
            // The third argument is always null here.
            WindowModelHelper.safeCall(OnChanged, action, data, null);
        }

        public void init() {}
        public void destroy() {}

        // close the current window
        public void close() {
            _uiManager.closeWindow(this, null);
        }
    }
}
