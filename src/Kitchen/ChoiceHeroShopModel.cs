/*
 * Model of the hero choice window. Its only work is closing the window, which hands the chosen
 * hero id to the UI manager as the window's result.
 */
using Engine;
using Net;

namespace Kitchen
{

	public class ChoiceHeroShopModel : IChoiceHeroShopModel
	{

		private readonly IUIManager _uiManager;
	    private readonly ILog _log;

	    public ChoiceHeroShopModel(IUIManager uiManager, ILog log) {
		    _uiManager = uiManager;
		    _log = log;
	    }



	    public System.Action<string, object, object> OnChanged { get; set; }



	    public void init() {
            
	    }

	    public void close(uint heroID)
	    {
	        _uiManager.closeWindow(this, heroID);
	    }



	    public void destroy() {
	    	
	    }


	}
}
