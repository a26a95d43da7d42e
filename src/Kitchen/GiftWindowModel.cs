/*
 * Model for the gift window whose only action is close, which asks the UI manager to close this
 * window; init and destroy are empty.
 */
using Engine;
using System;

namespace Kitchen
{
    public class GiftWindowModel : IGiftWindowModel, IWindowModel, IObservable
    {
        private readonly IUIManager _uiManager;

        public GiftWindowModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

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
    }
}
