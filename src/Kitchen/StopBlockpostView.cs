/*
 * Blockpost window view: shows the post's price and passes close, earn and buy clicks to the
 * presenter, starting another purchase when buying the post fails.
 */
using System.Xml;
using app;
using buy;
using Engine;
using Engine.Localization;
using itemsLib;
using mapLib;
using UnityEngine;
using UnityEngine.UI;
using Xmls;
using Zenject;

namespace Kitchen{
	// View implementation
	public class StopBlockpostView: MonoBehaviour, IWindowView {
		
		[Inject]
		private readonly ILog _log;
		
		[Inject]
		private readonly GameXmlWrapper _gameXml;
        
		[Inject]
		private readonly Buy _buy;
		
		[Inject]
		private readonly ILocalization _locale;
		
		
		[SerializeField]
		private GameObject _buyButton;
		
		public Text price;
		
		// custom presenter for the window logic
		private IStopBlockpostPresenter	_presenter	= null;
		
		
		private void Start(){
			// Needs init to have set the presenter and the model's PostData to be set.
			price.text = _presenter.Model.PostData.GetPrice().ToString();
		}
		
		public GameObject getGameObject(){ return gameObject; }
		
		public void init(IWindowPresenter presenter){
			_presenter = (IStopBlockpostPresenter)presenter;
		}
		
		// UI callbacks:
        public GameObject buyButton
        {
            get { return _buyButton; }
        }
		
		public void closePressed() {
            _presenter.closePressed();
        }

        public void buyPressed() {
	        _presenter.buyPressed(delegate(bool result)
	        {
		        // Only a failed post purchase continues: item 900 from the game XML is wrapped as
		        // ItemData and bought through Buy, whose success and failure callbacks only log.
		        if (result) return;
		        XmlNode item = _gameXml.getItem(int.Parse("900"));
		        ItemData addItemData = new ItemData(item, _locale, "count");
		        _buy.item(addItemData, delegate
			        {
				        _log.log("[StopBlockpostView] Покупка ключей успешна!");
			        }, delegate
			        {
				        _log.log("[StopBlockpostView] Ошибка при покупке ключей!");
			        }, false, false, false);
	        });
	        
        }
        
        public void earnPressed() {
            _presenter.earnPressed();
        }
	}
}
