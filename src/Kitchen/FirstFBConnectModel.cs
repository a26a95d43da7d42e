/*
 * Model for the first social-login window; its only action, close, asks the UI manager to close
 * the window it belongs to, and init and destroy do nothing.
 */
using Engine;
using System;

namespace Kitchen
{
    public class FirstFBConnectModel : IFirstFBConnectModel, IWindowModel, IObservable
    {
        private readonly IUIManager _uiManager;

        public FirstFBConnectModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void close()
        {
            _uiManager.closeWindow(this);
        }

        public void init()
        {
            
        }

        public void destroy()
        {
           
        }
    }
}
