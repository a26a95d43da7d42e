namespace Kitchen
{
	using Engine;
	using UnityEngine;
	using Zenject;

	/// <summary>
	/// One chapter card per map; a card's go-to button scrolls to the chapter.
	/// </summary>
	public class MapScrollingView : MonoBehaviour, IWindowView
	{
		public MapScrollingItemView itemTemplate;

		[Inject] private DiContainer _container;

		private MapScrollingPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (MapScrollingPresenter)presenter;
		}

		/// <summary>
		/// The presenter gets its model after the view's init, so the cards are made here.
		/// </summary>
		void Start()
		{
			itemTemplate.gameObject.SetActive(false);
			foreach (var map in _presenter.model.maps)
			{
				var item = _container.InstantiatePrefab(itemTemplate.gameObject, itemTemplate.transform.parent).GetComponent<MapScrollingItemView>();
				item.gameObject.SetActive(true);
				item.setData(map);
				item.OnClick = _presenter.goToPressed;
			}
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
