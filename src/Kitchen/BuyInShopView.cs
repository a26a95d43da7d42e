/*
 * Builds the scrollable strip of shop items for the buy-in-shop window and scrolls it when buttons
 * are pressed. On Start it binds ShopItemView to its prefab in the injected container. It then
 * creates one item view per XML node from the presenter's model, puts each under the scroll
 * content and sends its clicks to the presenter's buyItem. The first item's width sets the scroll
 * step. OnDestroy removes the binding and stops any running scroll tween. Bank, close and buy
 * presses only forward to the presenter set in init.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DigitalRuby.Tween;

namespace Kitchen
{
	class BuyInShopView : MonoBehaviour, Engine.IWindowView, Engine.Bindings.ISourceProvider
	{
		[Inject]
		readonly DiContainer _container;

		[Inject]
		readonly Models.IMUser _user;

		[SerializeField]
		Text _itemName;

		[SerializeField]
		Button _scrollLeftButton;

		[SerializeField]
		Button _scrollRightButton;

		[SerializeField]
		Button _bankGoldButton;

		[SerializeField]
		Button _bankMoneyButton;

		[SerializeField]
		GameObject _itemsScrollContent;

		[SerializeField]
		ShopItemView _shopItemPrefab;

		/// <summary>
		/// Distance moved by one scroll press: the first item's rect width plus the layout group's
		/// spacing, measured once in initItemsList. For example, width 200 and spacing 10 give a
		/// step of 210.
		/// </summary>
		float _shopItemWidth;

		DigitalRuby.Tween.Vector2Tween _scrollTween;
		System.Collections.Generic.List<GameObject> _shopItems;

		BuyInShopPresenter _presenter;

		void Start()
		{
			// AsTransient makes each Resolve in initItemsList produce a separate prefab instance.
			_container.Bind<ShopItemView>().FromComponentInNewPrefab(_shopItemPrefab).AsTransient();
			// init must have run before Start, because the item list is read through the
			// presenter's model.
			initItemsList();
		}

		void initItemsList()
		{
			_shopItems = new System.Collections.Generic.List<GameObject>();
			var items = _presenter.model.items;
			foreach (System.Xml.XmlNode item in items)
			{
				ShopItemView itemView = _container.Resolve<ShopItemView>();

				var newObj = itemView.gameObject;
				newObj.transform.SetParent(_itemsScrollContent.transform);
				newObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

				var newItemView = newObj.GetComponent<ShopItemView>();
				newItemView.setData(item);
				newItemView.OnClick = buyItem;

				if (_shopItemWidth == 0)
				{
					RectTransform newObjRT = newObj.GetComponent<RectTransform>();
					_shopItemWidth = newObjRT.rect.width + _itemsScrollContent.GetComponent<HorizontalLayoutGroup>().spacing;
				}

				_shopItems.Add(newObj);
			}

			if (items.Count > 0)
			{
				// The title shows only the localized name taken from the first item's type
				// attribute; an empty list leaves the text unchanged.
				_itemName.text = app.Game.instance.getText("ITEMS_PROD_ID_" + utils.XmlDataAdapter.attrAsString(items[0], "type"));
			}

			// Both scroll buttons appear only with more than three items: four items show them,
			// three hide them.
			_scrollLeftButton.gameObject.SetActive(items.Count > 3);
			_scrollRightButton.gameObject.SetActive(items.Count > 3);
		}

		void buyItem(System.Xml.XmlNode data)
		{
			_presenter.buyItem(data);
		}

		#region IWindowView

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(Engine.IWindowPresenter presenter)
		{
			_presenter = (BuyInShopPresenter)presenter;
		}

		#endregion

		#region actions

		public void closePressed()
		{
			_presenter.closePressed();
		}

		public void bankGoldPressed()
		{
			_presenter.bankGoldPressed();
		}

		public void bankMoneyPressed()
		{
			_presenter.bankMoneyPressed();
		}

		public void scrollLeftPressed()
		{
			// Moving the content right by one step brings the items on the left into view.
			var newX = _itemsScrollContent.transform.localPosition.x + _shopItemWidth;
			TweenScroll(_itemsScrollContent, newX);
		}

		public void scrollRightPressed()
		{
			var newX = _itemsScrollContent.transform.localPosition.x - _shopItemWidth;
			TweenScroll(_itemsScrollContent, newX);
		}

		void TweenScroll(GameObject scrollContent, float newX)
		{
			Vector2 beginPos = scrollContent.transform.localPosition;
			Vector2 endPos = new Vector2(newX, beginPos.y);

			// Animates from the current position to the target x over one second with quadratic
			// ease-out, keeping y unchanged.
			_scrollTween = scrollContent.gameObject.Tween("MoveScroll", beginPos, endPos, 1.0f, DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseOut, (t) =>
			{
				scrollContent.transform.localPosition = t.CurrentValue;
			}, (t) =>
			{
			});
		}

		#region destroy

		public void OnDestroy()
		{
			_container.Unbind<ShopItemView>();

			if (_scrollTween != null)
			{
				// DoNotModify leaves the content wherever the tween has got to instead of snapping
				// it to the end.
				_scrollTween.Stop(DigitalRuby.Tween.TweenStopBehavior.DoNotModify);
			}
			_scrollTween = null;
		}

		#endregion

		#endregion

		#region ISourceProvider

		/// <summary>
		/// Only the name "user" resolves, to the injected user model; every other name returns
		/// null.
		/// </summary>
		public object getSource(string name)
		{
			if (name == "user")
			{
				return _user;
			}
			return null;
		}

		#endregion
	}
}
