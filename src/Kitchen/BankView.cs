/*
 * Bank window view: shows the packs of the open tab and sends tab, buy and close presses to the
 * presenter.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;
	using Zenject;

	/// <summary>
	/// The bank's pack list: one BankItemView per pack of the open tab, made from the item prefab.
	/// </summary>
	public class BankView : MonoBehaviour, IWindowView
	{
		[SerializeField] private Transform _itemsContent;
		[SerializeField] private BankItemView _itemPrefab;

		[Inject] private DiContainer _container;

		private BankPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (BankPresenter)presenter;
		}

		/// <summary>
		/// Rebuilds the list: removes the old item objects, then makes one item per pack of the
		/// model's current tab.
		/// </summary>
		public void showItems()
		{
			foreach (Transform child in _itemsContent)
			{
				// Destroy takes effect at the end of the frame, so the old items still exist while
				// the new ones are added.
				Destroy(child.gameObject);
			}
			var model = _presenter.model;
			foreach (var node in model.items)
			{
				var item = _container.InstantiatePrefab(_itemPrefab.gameObject).GetComponent<BankItemView>();
				// false keeps the prefab's local layout under the content instead of its world
				// position.
				item.transform.SetParent(_itemsContent, false);
				item.setData(node, model.factor);
				// A press on an item buys that item's pack node.
				item.OnClick = _presenter.buyPressed;
			}
		}

		public void goldTabPressed()
		{
			_presenter.tabPressed(true);
		}

		public void moneyTabPressed()
		{
			_presenter.tabPressed(false);
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
