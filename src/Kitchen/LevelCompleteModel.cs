/*
 * Model for the level complete popup whose only behaviour is asking the UI manager to close its
 * own window; init and destroy do nothing.
 */
using System;
using Engine;

namespace Kitchen
{
    public class LevelCompleteModel : ILevelCompleteModel
    {
        private readonly IUIManager _uiManager;

        public Action<string, object, object> OnChanged { get; set; }

        public LevelCompleteModel(IUIManager uiManager)
        {
            _uiManager = uiManager;
        }

        public void init()
        {
        }

        public void close()
        {
            _uiManager.closeWindow(this);
        }

        public void destroy()
        {
        }
    }
}
