/*
 * Model of the comics window whose only job is to close the window through the UI manager with no
 * result.
 */
using Engine;

namespace Kitchen
{
	public class ComicsModel: IComicsModel
	{

		private readonly IUIManager _uiManager;
		
		public ComicsModel(IUIManager uiManager) {            
			_uiManager = uiManager;
		}

	    public System.Action<string, object, object> OnChanged { get; set; }

	    public void init() {

	    }

		public void destroy() {
			
		}

		public void close()
		{
			_uiManager.closeWindow(this, null);
		}
	}
}
