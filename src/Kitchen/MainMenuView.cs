/*
 * On Start, the view subscribes to the navigator, builds the current map view and asks to center
 * on the level. Each navigator change either rebuilds the map or sets a scroll direction on the
 * presenter. Update passes any direction other than None to the customizer. The presenter holds
 * the shared direction, so init must run before Start.
 */
namespace Kitchen
{
	using Customization.restaurant;
	using Engine;
	using mapLib;
	using mapLib.Interfaces;
	using Models;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	/// <summary>
	/// The map screen: shows the navigator's current map page in the scroll container, builds it
	/// again when the page changes and scrolls it through the customizer.
	/// </summary>
	public class MainMenuView : MonoBehaviour, IMainMenuView
	{
		[SerializeField] private ScrollRect _mapContainer;
		[SerializeField] private GameObject _fbLogInButton;

		[Inject] private TMapNavigator _mapNavigator;
		[Inject] private ITMapViewFactory _mapViewFactory;
		[Inject] private IMainMenuCustomizer _customizer;
		[Inject] private TPlayer _player;
		[Inject] private IMUser _user;

		private MainMenuPresenter _presenter;
		private TMapView _mapView;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (MainMenuPresenter)presenter;
		}

		void Start()
		{
			// Subscribed here and removed in OnDestroy, so a destroyed view is not called back.
			_mapNavigator.OnChanged += onNavigatorChanged;
			showMap();
			_presenter.scrollDirection = ScrollMapDirection.CenterLevel;
		}

		void Update()
		{
			if (_presenter.scrollDirection != ScrollMapDirection.None)
			{
				// Runs every frame while a direction is set; nothing in this view sets the
				// direction back to None.
				_customizer.scrollMap(_presenter.scrollDirection, _mapNavigator.goToFloor, _mapContainer, _presenter, _player, _user);
			}
		}

		void OnDestroy()
		{
			_mapNavigator.OnChanged -= onNavigatorChanged;
		}

		private void onNavigatorChanged(string field, object old, object value)
		{
			if (field == TMapNavigator.field_currentMapId)
			{
				showMap();
				// Example: going from map id 3 to 4 scrolls NextMap, and from 4 to 3 PrevMap;
				// equal ids count as NextMap.
				_presenter.scrollDirection = (int)value >= (int)old ? ScrollMapDirection.NextMap : ScrollMapDirection.PrevMap;
			}
			else if (field == TMapNavigator.field_scrollMapToFloor)
			{
				_presenter.scrollDirection = ScrollMapDirection.ToActiveFloor;
			}
		}

		private void showMap()
		{
			// Removes the old map first, so only one map view sits in the container.
			deleteCurrentMap();
			_mapView = _mapViewFactory.Create(_mapNavigator.currentMapId);
			// Passing false keeps the local position and scale instead of the world values.
			_mapView.transform.SetParent(_mapContainer.content, false);
			_mapView.connect(_mapNavigator.currentMap);
		}

		public void deleteCurrentMap()
		{
			if (_mapView != null)
			{
				Destroy(_mapView.gameObject);
				_mapView = null;
			}
		}

		public void hideFbLogInButton()
		{
			_fbLogInButton.SetActive(false);
		}

		public void shopPressed()
		{
			_presenter.shopPressed();
		}
	}
}
