/*
 * Model for the birthday window: it holds no data, and close only closes the window with "cancel"
 * or "ok" without any server request.
 */
using System;
using Engine;

namespace Kitchen
{
	public class THappyBirthdayModel : ITHappyBirthdayModel
	{
		public Action<string, object, object> OnChanged { get; set; }
		
		private readonly IUIManager _uiManager;
		
		public THappyBirthdayModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public void close(bool isCanceled)
		{
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}

		public void destroy()
		{
		}
		
		public void init()
		{
		}
	}
}
