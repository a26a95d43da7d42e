/*
 * Model of the continuation window that holds the timeEndedState flag. setData must be called
 * before the view's Start reads the flag. close shuts the window with no result.
 */
using Engine;

namespace Kitchen
{
	
	public class TContinuationModel: ITContinuationModel
	{
		private readonly IUIManager _uiManager;
		private bool _timeEndedState;

		public TContinuationModel(IUIManager uiManager) {
			_uiManager = uiManager;
		}



	    public System.Action<string, object, object> OnChanged { get; set; }



	    public void init() {

		}

		public void setData(bool timeEndedState) {
			_timeEndedState = timeEndedState;
		}

		public bool timeEndedState {
			get {
				return _timeEndedState;
			}
		}

		public void buy() {
			
		}

		public void close() {
			_uiManager.closeWindow(this, null);
		}

		public void destroy() {
			
		}
	}
}
