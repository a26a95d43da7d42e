/*
 * Unity view for the buy-item window. It reads the item, its price and the user's VIP state when
 * it starts, and from them decides which cost texts, buy buttons, social buttons and character
 * images to show. Later steps in Start override earlier visibility choices, so their order
 * matters. Button presses go to the presenter, which calls the model. The view also runs a timed
 * tooltip and a social login that refreshes the ask and connect buttons.
 */
using System.Collections;
using Engine;
using utils;
using Engine.Bindings;
using Engine.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using app;
using itemsLib;
using Left;

namespace Kitchen {
	public class BuyItemView : MonoBehaviour, IWindowView {
		[Inject]
		ILog _log;

		[Inject]
		readonly ILibrary _library;

		[Inject]
		readonly ILocalization _localization;

		[Inject]
		readonly Social.ISocialManager _socManager;

		[Inject]
		readonly IUIManager _uiManager;

		[Inject]
		readonly Net.IServerFacade _serverFacade;

		[Inject]
		readonly utils.TSounds _tSounds;

		[SerializeField]
		Image _dishImage;
		[SerializeField]
		Image _hardIconImage;
		[SerializeField]
		GameObject _softInfoPanel;
		[SerializeField]
		GameObject _hardInfoPanel;
		[SerializeField]
		GameObject _connectTooltipPanel;
		[SerializeField]
		GameObject _ingridientPanel;
		[SerializeField]
		GameObject _person;
		[SerializeField]
		Text _softTotalText;
		[SerializeField]
		Text _hardTotalText;
		[SerializeField]
		Text _itemNameText;
		[SerializeField]
		Text _itemDescriptionText;
		[SerializeField]
		Text _countText;
		[SerializeField]
		Text _costPremiumText;
		[SerializeField]
		Text _costHardText;
		[SerializeField]
		Text _costHardTextDiscount;
		[SerializeField]
		Text _costHardTextDiscountOld;
		[SerializeField]
		Text _costText;
		[SerializeField]
		Text _giftFreeText;
		[SerializeField]
		Button _buyPremiumButton;
		[SerializeField]
		Button _buyHardButton;
		[SerializeField]
		Button _buyHardDiscountButton;
		public Button _buyButton;
		[SerializeField]
		Button _askButton;
		[SerializeField]
		Button _connectButton;
		[SerializeField]
		Button _closeButton;
		public GameObject chiefPerson;

		BuyItemPresenter _presenter;
		BuyItemModel _model;
		Coroutine _hideTooltipCoroutine;
		ItemData _itemObj;
		bool _useItem, _buyingInLevel;
		int _gold, _money, _gift;
		int _level, _amountKeysToBuy;

		public GameObject getGameObject() {
			return gameObject;
		}

		/// <summary>
		/// Runs before Start and needs the concrete BuyItemPresenter, because Start reads its model
		/// and casts it to BuyItemModel.
		/// </summary>
		public void init(IWindowPresenter presenter) {
			_presenter = (BuyItemPresenter)presenter;
			_connectButton.gameObject.SetActive(!_socManager.isLoggedIn);
		}

		void Start() {
			_model = (BuyItemModel)_presenter.model;
			_itemObj = _model.itemData;

			if (_itemObj == null)
				return;

			// The item's gift and level come from the user's own copy of the item, found by id,
			// rather than from itemData.
			var mItem = Game.instance.user.items.find(_itemObj.id);
			_gold = _itemObj.gold;
			_money = _itemObj.money;
			_gift = utils.XmlDataAdapter.attrAsInt(mItem.xml, "gift");
			_level = utils.XmlDataAdapter.attrAsInt(mItem.xml, "level");

			setChiefActive(false);

		    
			// Gold is the soft price. A free gift hides the cost text, the icon and the close
			// button and shows the localized FREE_GIFT label instead.
			if (_gold > 0 || _gift > 0) {
				_costText.text = _gold.ToString();
				_softInfoPanel.SetActive(true);
				_hardInfoPanel.SetActive(true);
				if(_gift > 0){
					_giftFreeText.text = _localization["FREE_GIFT"];
					_giftFreeText.gameObject.SetActive(true);
					_costText.gameObject.SetActive(false);
					_hardIconImage.gameObject.SetActive(false);
					_closeButton.gameObject.SetActive(false);
				}
				// Technic items at levels 2 to 9 hide the close button and show the chief
				// character.
				if (mItem.isTechnic && _level > 1 && _level <= 9) {
					_closeButton.gameObject.SetActive(false);
					setChiefActive(true);
				}
			}

			if (_money > 0) {
				_costHardTextDiscountOld.text = _money.ToString();

				// When the VIP discount applies, checkVipDiscount has already lowered _money. The
				// discount button shows that new price, and _costHardTextDiscountOld keeps the
				// price set before the check. The discounted price is then written back to the
				// item data, which the model's balance check reads.
				if (checkVipDiscount(_buyHardButton, _itemObj.id)) {
       				_buyHardButton.gameObject.SetActive(false);
			   		_buyHardDiscountButton.gameObject.SetActive(true);
					_costHardTextDiscount.text = _money.ToString();
					_itemObj.money = _money;
				} else {
					_buyHardButton.gameObject.SetActive(true);
			   		_buyHardDiscountButton.gameObject.SetActive(false);
					_costHardText.text = _money.ToString();
				}
			}

			// This is overridden by both branches below; it only stands when nothing later changes
			// the ask button.
			_askButton.gameObject.SetActive(_socManager.isLoggedIn);

			// Premium mode with a gold price shows only the premium buy path and the ask or
			// connect button, depending on login state.
			if (_model.premiumItem && _gold > 0) {
				_costPremiumText.text = _gold.ToString();
				_buyHardButton.gameObject.SetActive(false);
				_buyButton.gameObject.SetActive(false);
				_softInfoPanel.gameObject.SetActive(false);
				_hardInfoPanel.gameObject.SetActive(false);
				setSocialButtonsStatus();
			} else {
				_buyHardButton.gameObject.SetActive(_money > 0);
				_buyButton.gameObject.SetActive(_gold > 0 || _gift > 0);
				_buyPremiumButton.gameObject.SetActive(false);
				_askButton.gameObject.SetActive(false);
				_connectButton.gameObject.SetActive(false);
			}

			if (_model.buyingInLevel) {
				_ingridientPanel.gameObject.transform.position = new Vector3(0, -0.11f);
			}

			// The connect button is hidden whenever a normal buy button is visible, whatever the
			// login state.
			if (_buyButton.gameObject.activeSelf || _buyHardButton.gameObject.activeSelf)
				_connectButton.gameObject.SetActive(false);

			if (_model.buyingKeys || _model.premiumItem)
				_person.SetActive(false);

			UpdateUITexts();
		}

		void UpdateUITexts() {
			_softTotalText.text = Game.instance.user.gold.ToString();
			_hardTotalText.text = Game.instance.user.money.ToString();

			// This overrides the info panel visibility set in Start, so the soft and hard totals
			// show only while buying inside a level.
			_softInfoPanel.SetActive(_model.buyingInLevel);
			_hardInfoPanel.SetActive(_model.buyingInLevel);

			var imgId = _itemObj.pic;
			// The plain pic id assigned above is replaced by its HD-corrected form before the
			// sprite lookup.
			imgId = kitchenLib.uiLib.ItemIcon.CorrectHDImageId (_itemObj.pic);
			_dishImage.sprite = kitchenLib.uiLib.ItemIcon.getIcon (kitchenLib.uiLib.ItemIcon.GetSpriteForHDSavely (_library, imgId));
			_itemNameText.text = _itemObj.name;
			_itemDescriptionText.text = _itemObj.about;
			_itemDescriptionText.gameObject.SetActive(!_model.buyingInLevel);
			_countText.text = _itemObj.count.ToString();
		}

		void setSocialButtonsStatus() {
			_askButton.gameObject.SetActive(_socManager.isLoggedIn);
			_connectButton.gameObject.SetActive(!_socManager.isLoggedIn);
		}

		/// <summary>
		/// Stops a running tooltip timer so it doesn't run on after the window closes.
		/// </summary>
		public void closePressed() {
			if (_hideTooltipCoroutine != null)
				StopCoroutine(_hideTooltipCoroutine);
			_presenter.closePressed();
		}

		public void buyPremiumPressed() {
			_presenter.buyPremiumPressed();
			_tSounds.PlaySound(sound.SoundConstants.BUY, 0);
		}

		public void buyPressed() {
			_presenter.buyPressed();
			_tSounds.PlaySound(sound.SoundConstants.BUY, 0);
		}

		public void askPressed() {
			_presenter.askPressed();
		}

		/// <summary>
		/// Restarts the timer on each press, so every press shows the tooltip for a full 2 seconds.
		/// </summary>
		public void onConnectInfoButtonPress() {
			if (_hideTooltipCoroutine != null)
				StopCoroutine(_hideTooltipCoroutine);
			
			_hideTooltipCoroutine = StartCoroutine(showTooltip());
		}

		/// <summary>
		/// Clears the handle at the end so that later presses don't stop a coroutine that has
		/// already finished.
		/// </summary>
		IEnumerator showTooltip() {
			_connectTooltipPanel.gameObject.SetActive(true);
			yield return new WaitForSeconds(2);
			_connectTooltipPanel.gameObject.SetActive(false);
			_hideTooltipCoroutine = null;
		}

		public void connectPressed() {
			_socManager.login(onConnectCallback);
		}

		/// <summary>
		/// Refreshes the ask and connect buttons whatever the login result is.
		/// </summary>
		void onConnectCallback(bool b) {
			setSocialButtonsStatus();
		}

		/// <summary>
		/// Returns true only when the item is in the ingameItems list, the user's VIP is active now
		/// and vipStatusInfo has an "e" entry. onSubscriptionSuccess in the VIP popup model stores
		/// boost_discount under that key. The entry is used as a percentage: 20 gives k = 0.8, so a
		/// money price of 125 becomes 100. Only the money price is changed. A gold-only item still
		/// returns true, but its price stays as it was.
		/// </summary>
		bool checkVipDiscount(UnityEngine.UI.Button btn, int itemId) {
			var xml = app.Game.instance.gameXML["ingameItems"];
			var item = xml.findChild(x=>x.attrAsInt("id") == itemId);
			if (item == null)
				return false;

			var mUser = (Models.MUser) app.Game.instance.user;
			if (mUser.vipStatusInfo != null && mUser.isVipActiveNow) 
				if (mUser.vipStatusInfo.hasOwnProperty("e")) {
				
					var disc = mUser.vipStatusInfo["e"].toLong();
					var k = (100f - disc)/(100f);

					var cost = _money > 0 ? _money : _gold;
					var modifiedCost = _money > 0 ? Mathf.Round(_money * k) : Mathf.Round(_gold * k);
					if (_money > 0)
						_money = (int)modifiedCost;

                	return true;
				}
			return false;
		}

		/// <summary>
		/// Calls SetActive only when the object's active-in-hierarchy state differs from the
		/// requested value.
		/// </summary>
		void setChiefActive(bool value) {
			if (chiefPerson.activeInHierarchy == !value )
				chiefPerson.SetActive(value);
		}
	}
}
