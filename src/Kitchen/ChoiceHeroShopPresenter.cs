/*
 * Presenter for the hero choice window that keeps the model given by init and passes the chosen
 * hero id to it on close.
 */
using Engine;

namespace Kitchen
{


	public class ChoiceHeroShopPresenter : IChoiceHeroShopPresenter
	{

		private IChoiceHeroShopModel _model;
		public IChoiceHeroShopModel model { get { return _model; } }


		public void init(IWindowModel model, IWindowView view) {
			_model = (IChoiceHeroShopModel)model;
			
		}

		public void closePressed(uint heroID)
		{
			_model.close(heroID);
		}
		
		public void destroy() {

		}


	}
}
