/*
 * Model for the no-connection window; its one action, close, asks the UI manager to close the
 * window with a null result.
 */
using System;

namespace Kitchen
{
    public class NoConnectionModel: INoConnectionModel
    {
		readonly Engine.IUIManager _uiManager;

		public NoConnectionModel(Engine.IUIManager uiManager)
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
			_uiManager.closeWindow(this, null);
		}
    }
}
