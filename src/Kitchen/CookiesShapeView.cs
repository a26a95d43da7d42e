/*
 * Shows the shape choices for the recipe's multishape and sends the product id of a clicked shape
 * to the presenter.
 */
using System.Collections.Generic;
using System.Xml;
using DarkTonic.MasterAudio;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Xmls;
using sound;
using utils;
namespace Kitchen {
	public class CookiesShapeView : MonoBehaviour, IWindowView {
		[Inject] private readonly ILog        _log = null;
		[Inject] private readonly TSounds _tSounds;
		[Inject] private readonly GameXmlWrapper _gameXml;
		
		[SerializeField]
		private List<ShapeItemView> _shapeItems;

		private CookiesShapePresenter _presenter;
		private XmlNode _recipiesXml;
		private int _buttonsCount;

		public GameObject getShape(int shapeIndex) {
			return _shapeItems[shapeIndex].gameObject;
		}

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (CookiesShapePresenter)presenter;
		}

		private void onShapeClick(int prodId) {
			_presenter.shapePressed(prodId);
		}

		/// <summary>
		/// Must run after init and after the model's setData, because it reads recipiesXml through
		/// the presenter.
		/// </summary>
		private void Start() {
			_recipiesXml = _presenter.model.recipiesXml;
			initShapes();
			_tSounds.PlaySound(SoundConstants.POPUP_DOWN);
		}

		private void initShapes() {
			_buttonsCount = 0;
			Dictionary<int, int> items = _gameXml.getMultishapeItems;
			var multishapeId = _recipiesXml.getChildrenOfType("multishape")[0].attrAsInt("id");
			// Fills slots in dictionary enumeration order with each product whose multishape id
			// matches the id of the first multishape child. Example: {101:5, 102:7, 103:5} with id
			// 5 fills slot 0 with 101 and slot 1 with 103. More matches than slots throws an index
			// error.
			foreach (var key in items) {
				if (key.Value == multishapeId) {
					_shapeItems[_buttonsCount].initShapeItem(key.Key, onShapeClick);
					_buttonsCount++;
				}
			}

			// Doubles the popup's scale after the slots are filled.
			gameObject.transform.localScale = Vector3.one * 2;
		}
	}
}
