/*
 * MonoBehaviour that holds the scene references for a kitchen or shop level and builds that level
 * on request. showKitchen loads the level prefab chosen from StartKitchenData and lets its
 * RestaurantLevelRemapper fill in this view. It then moves the clock and visitor holders into the
 * level, resolves either shop.TNewShop or TKitchen from the container and hands it this view
 * through setClips. The items region lets that code look up level objects across the ordered
 * itemLayers, while button handlers and OS pause go to the presenter.
 */
using Engine;
using Engine.Bindings;
using kitchenLib;
using kitchenLib.device;
using kitchenLib.uiLib;
using mapLib;
using Models;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using using_strings;
using utils;

namespace Kitchen {
	public class MainGameView : MonoBehaviour, IMainGameView {
		public Transform UI;
		public Transform[] itemLayers;
		public Transform guestsLayer;
		public Transform persLayer;
		public Transform shadowLayer;
		public Transform rewardLayer;
		public Transform heart_progress_mc_heart;
		public Transform heart_progress_gold_mc;
		public Transform gamePanels;
		public Transform[] starPoints;
		public Transform progressMarkersStartPoint;
		public Transform progressMarkersEndPoint;
		public GameObject pauseButton;
		public GameObject boostersPanel;
		public TFoodName recipePanel;
		public Text trainingText;
		public Button trainingButton;
		public Button backShopButton;
		public Button startLevelButton;
		public Transform ClockHolder;
		public Transform MenHolder;
		public Image TopDecor;
		public Image TopTiled;
		public Image TopSliced;
		public Image BottomDecor;
		public Image BottomTiled;

		[Inject]
		ILog _log;
		[Inject]
		IResourceManager _resourceManager;
		[Inject]
		IUIManager _uiManager;
		[Inject]
		DiContainer _container;
		[Inject]
		readonly TMapNavigator _mapNavigator;
		[Inject]
		readonly IMUser _user;

		TKitchen _kitchen;
		shop.TNewShop _shop;

		IMainGamePresenter _presenter;

		TLocation _location;

		float _prevScrollPos=-1f;

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (IMainGamePresenter)presenter;
		}

		public void showKitchen(StartKitchenData startData) {
			// A TMap in the start data takes priority and its kitchenID picks the prefab;
			// otherwise the plain mapId does.
			var mapId = startData.map != null?startData.map.kitchenID:startData.mapId;
			_location = _mapNavigator.currentMap.getLevel(_user.currentLevelId);
			var kitchenPrefab = createKitchen(mapId);

			var remaper = kitchenPrefab.gameObject.GetComponent<RestaurantLevelRemapper>();
			remaper.Remap(this);

			bool isApple = ReScaler.IsApple();

			// Top and bottom decoration images are shown only when ReScaler reports an Apple
			// device.
			BottomDecor.enabled = BottomTiled.enabled = TopTiled.enabled = TopSliced.enabled = TopDecor.enabled = isApple;

			// Both holders are parented to the remapper's ClockHolder, reset to its origin and
			// scaled by ReScaler's special ratio.
			ClockHolder.SetParent(remaper.ClockHolder);
			ClockHolder.transform.localPosition = Vector3.zero;
			ClockHolder.transform.localScale = Vector3.one*ReScaler.GetSpecialDimensionRatio();
			MenHolder.SetParent(remaper.ClockHolder);
			MenHolder.transform.localPosition = Vector3.zero;
			MenHolder.transform.localScale = Vector3.one*ReScaler.GetSpecialDimensionRatio();

			// The recipe id to try, or an empty string when none is given.
			var tryRecipe = startData.tryRecipe != null?startData.tryRecipe.attrAsString("id"):string.Empty;

			// Only one of the two is created per call; the shop gets shopAfterLocID, and the
			// kitchen gets the rest of the start data.
			if(startData.isShop) {
				_shop = _container.Resolve<shop.TNewShop>();
				_shop.setClips(this);
				_shop.init(startData.shopAfterLocID);
			}
			else {
				_kitchen = _container.Resolve<TKitchen>();
				_kitchen.setClips(this);
				_kitchen.init(startData.map, startData.location, startData.premium, startData.boosters, tryRecipe, startData.kitchenCallback);
			}
		}

		/// <summary>
		/// Unity calls this on OS pause and resume; the model decides whether to apply it.
		/// </summary>
		public void OnApplicationPause(bool pause) {
			_presenter.setApplicationPause(pause);
		}

		void distributeByLayers(Transform items) {
			for (int i = 0; i < itemLayers.Length; i++) {
				var layer = itemLayers[i];
				var child = items.Find(layer.name);
				if(child != null) {
					// Counts down over the original child count and always takes child 0, since
					// each SetParent removes that child from the source; e.g. 3 children move in
					// three steps.
					int count = child.childCount;
					while ((count-=1) >= 0)
		            	child.GetChild(0).SetParent(layer);
				}
				else
					_log.logErrorFormat("layer not found: {0}", layer.name);
	        }
		}

		Transform createKitchen(int mapId) {
			// Loads "game/level"+mapId+".prefab", e.g. mapId 4 gives game/level4.prefab, and puts
			// it first among this view's children with unit scale at the origin.
			var trans = _resourceManager.createInstanceAndGetComponent<Transform>("game/level"+mapId+".prefab");
			trans.SetParent(transform);
			trans.SetAsFirstSibling();
			trans.localScale = Vector3.one;
			trans.localPosition = Vector3.zero;
			return trans;
		}

		//#region IItems
		public int itemsCount() {
			int n = 0;
			for (int i = 0; i < itemLayers.Length; i++) {
				n += itemLayers[i].childCount;
			}
			return n;
		}

		public Transform items_getChild(int index) {
			// Treats all layers as one list in array order: with 3 and 4 children, index 5 skips
			// the first layer (5-3=2) and returns child 2 of the second. Past the total it throws.
			for (int i = 0; i < itemLayers.Length; i++) {
				int n = itemLayers[i].childCount;
				if (index < n)
					return itemLayers[i].GetChild(index);
				index -= n;
			}
			throw new System.ArgumentOutOfRangeException("index");
		}

		public Transform items_getChild(string name, bool checkByContaining=false) {
			// Returns the first match in layer order, by exact name or, with checkByContaining, by
			// substring; returns null if nothing matches.
			foreach (var i in itemLayers) {
				var itemsInLayerCount = i.childCount;
				for (int j = 0; j < itemsInLayerCount; j++) {
					var child = i.GetChild(j);
					if(!checkByContaining && child.name == name || checkByContaining && child.name.Contains(name))
						return child;
				}
			}
			return null;
		}
		public Transform findItem(string name) {
			// Exact-name lookup that logs an error on a miss and still returns null.
			var item = items_getChild(name);
			if (item == null)
				_log.logErrorFormat("item not found: name={0}", name);
			return item;
		}
		public Transform findDevice(string name) {
			// Matches by substring, so the first item whose name contains the given name
			// qualifies.
			Transform child = items_getChild(name, true);
			if (child == null)
				_log.logErrorFormat("device not found: name={0}", name);
			return child;
		}
		//#endregion IItems

		public object getSource(string name) {
			// Only the key "TLocation" resolves, and only after showKitchen has set the location;
			// any other key gives null.
			if ("TLocation".Equals(name) && _location != null)
				return _location;
			return null;
		}

		public void pausePressed() {
			_presenter.pausePressed();
		}

		public void quitShopPressed() {
			_presenter.kitchenFinished(new KitchenResult{type="RESULT_EXIT"});
		}

		public void startLevelPressed() {
			// Ends the window with RESULT_EXIT first, then calls the stored location's onPress.
			_presenter.kitchenFinished(new KitchenResult{type="RESULT_EXIT"});
            if(_location!=null)
    			_location.onPress();
		}

		public void exitTrainingModePressed() {
			_presenter.kitchenFinished(new KitchenResult{type="RESULT_EXIT"});
		}

		public void kitchenFinished(KitchenResult kitchenResult) {
			_presenter.kitchenFinished(kitchenResult);
		}

	}
}
