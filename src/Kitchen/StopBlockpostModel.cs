using System;
using Engine;
using mapLib;

namespace Kitchen {
    // Model implementation
	public class StopBlockpostModel: IStopBlockpostModel {
        private readonly IUIManager _uiManager;

        // Constructor:
        //      link to the InGameWindow manager
        public StopBlockpostModel(IUIManager uiManager) {
            _uiManager = uiManager;
        }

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

        public void init() {}
        public void destroy() {}

        public Post PostData { get; set; }
        
        /// <summary>
        /// A cancel closes with "cancel", every other close with "ok".
        /// </summary>
        public void close(bool isCanceled) {
            _uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
        }

        public void ShowWinTasks()
        {
            // This window closes before the next one opens, so only one of them is shown.
            close(false);
            _uiManager.showWindow(typeof(WinTasksPopupWindow));
        }

        public void OpenPost()
        {
            close(false);
            _uiManager.showWindow(typeof(TOpenBlockpostWindow));
        }
    }
}
