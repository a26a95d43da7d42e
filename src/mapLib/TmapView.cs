/*
 * Binds the map scene to a TMap model. connect wires the player view, doors, floors, security
 * post, chests, unlock view and helper chefs, sets the start position, then raises OnMapLoaded
 * with the view index of the player's floor. Player zone events move or hide the pointer, and
 * player visibility events toggle it. A static instance refers to the live view from Awake until
 * its OnDestroy. connect must run before OnDestroy, which removes through _map the handlers
 * connect added.
 */
using Engine;
using Engine.Localization;
using kitchenLib;
using Kitchen;
using kitchenLib.uiLib;
using Models;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using app;

namespace mapLib
{
    public class TMapView : MonoBehaviour, IObservable
	{
        /// <summary>
        /// Cleared in OnDestroy only while it still refers to this view, so destroying an older
        /// view does not clear a newer one.
        /// </summary>
        public static TMapView instance;
        public const string field_OnMapLoaded = "OnMapLoaded";

        public Action<string, object, object> OnChanged { get; set; }
		public SecurityGuard securityPost;
		public Door[] doors;
		public Escalator[] escalators;
		public TFloorView[] floors;
		public ChestVM[] chests;
		public GameObject player;
		public GameObject pointer;


		[Inject] private ILog _log;
		[Inject] private TPlayer playerData;
		[Inject] private readonly IUnlocksAll _unlocksAll;
		[Inject] private readonly IChests _chests;
		[Inject] private readonly TMapNavigator _mapNavigator;
		private ChefInMap[] chefsInMap;

		private TMap _map;
		private UnlockLocationView _unlockView;
		private TPlaceInfoView _placeInfo;

		public void connect(TMap map)
		{
			_map = map;
			_map.playerZone.OnChanged += onPlayerZoneChanged;
			var _view = gameObject.transform.GetComponentInChildren<IPlayerView>();
			_view.connect(playerData);
			playerData.OnChanged += onPlayerVisability;
			
			// Doors take models in inspector order from two counters: bonus doors from
			// TMap._bonusLevel and the rest from map.locations. For example, doors [normal, bonus,
			// normal] connect to locations[0], _bonusLevel[0] and locations[1]. Each list needs at
			// least as many entries as there are doors of its kind.
			var countDoors = 0;
			var countBonusDoors = 0;

			for (int i = 0; i < doors.Length; i++)
			{
				Door _door = doors[i];

				if(_door.isBonus)
				{
					_door.connect(TMap._bonusLevel[countBonusDoors]);
					countBonusDoors++;
				}
				else
				{
					_door.connect(map.locations[countDoors]);
					countDoors++;
				}
			}
			
			for (int i = 0; i < floors.Length; i++)
			{
				// Floor views are paired with player zone floors by array index, and the view also
				// receives that index.
				floors[i].connect(map.playerZone.getFloorByIndex(i), i);
			}

			InitSecurityPosts();

			initChests();
			initUnlocks();
            InitChiefHelpCharacters();

            _map.playerZone.setStartPlayerPosition();
            _placeInfo = gameObject.transform.GetComponentInChildren<TPlaceInfoView>();
          


            // Raised after all wiring is done, with null as the previous value and the active
            // floor's view index as the new one.
            WindowModelHelper.safeCall(OnChanged, field_OnMapLoaded, null, getActiveFloorIndex());
		}

        private void InitChiefHelpCharacters()
        {
            chefsInMap = gameObject.GetComponentsInChildren<ChefInMap>();
            for (int i = 0; i < chefsInMap.Length; i++)
            {
                    // Takes the first non-free character whose id matches the chef's ID. With no
                    // match, Find yields null and SetModel receives null.
                    var character = TMap.characters.Find(m => !m.IsFree && m.id == chefsInMap[i].ID);
                    chefsInMap[i].SetModel(character);
            }
        }

        private void InitSecurityPosts()
        {
            if(securityPost != null)
            {
                // The post is looked up by this map's id.
                securityPost.SetPostData(_map.Posts.GetPost(_map.id));
			}
        }

        private void initChests()
        {
            // Without an injected chest service, the chest views stay unconnected.
            if (_chests == null)
            {
                return;
            }
            for (int i = 0; i < chests.Length; i++)
            {
                ChestVM _chest = chests[i];
                _chest.connect(_chests.getChest(_chest.chestId));
            }
        }

        private void initUnlocks()
        {
            // Passing true finds the unlock view even while inactive. It is activated first and
            // hidden again on the last map.
            _unlockView = gameObject.transform.GetComponentInChildren<UnlockLocationView>(true);
            
            if(_unlockView.gameObject.activeSelf == false)
            {
                _unlockView.gameObject.SetActive(true);
            }

            // Check if it's last map don't add unlockLocation
            if (_mapNavigator.isLastMap == false)
            {
                // adding Map for unlockView
                _unlockView.connect(_unlocksAll.addUnlock(_map.id));
                // After this map's unlock is registered, all unlocks are refreshed for the user's
                // current level.
                _unlocksAll.updateUnlocks(Game.instance.user.level);
            }
            else
            {
                _unlockView.gameObject.SetActive(false);
            }
        }

		private int getActiveFloorIndex()
		{
			// Converts the player's floor id from the model into the index of the matching floor
			// view.
			var _floorIndex = getActiveFloorIndexById(_map.playerZone.playerFloorID);
			return _floorIndex;
		}

		public Vector3 openedDoorPosition( int locationId)
		{
			// The first door whose TLocation source has this id wins. With no match, Vector3.zero
			// is returned.
			var _ret = Vector3.zero;
			foreach (var d in doors)
			{
				if (locationId == (d.getSource(TLocation.NAME) as TLocation).id)
				{
					_ret = d.transform.position;
					break;
				}
			}
			return _ret;
		}

		private void onPlayerZoneChanged(string field, object prevVal, object val)
		{
			switch (field)
			{
				case "setPointerPosition":
					// For this event, prevVal carries the floor id and val the x position, not old
					// and new values.
					setPointer((int)prevVal, (float)val);
					break;

                case "setPointerVisability":
                    pointer.SetActive((bool)val);
                    break;
			}
		}

        private void onPlayerVisability(string field, object prevVal, object val)
        {
            switch (field)
            {
                case "OnChangeVisibility":
                    pointer.SetActive((bool)val);
                    break;
            }
        }

		/// <summary>
		/// Set pointer position
		/// </summary>
		/// <param name="floorId"></param>
		/// <param name="xPosition"></param>
		private void setPointer(int floorId, float xPosition)
		{
            // A missing pointer or an unknown floor id is logged instead. Otherwise the pointer is
            // shown at the given x and the floor's y in local space.
            if (pointer != null && getFloorById(floorId) != null)
			{
                pointer.SetActive(true);
				var _x = xPosition;
				var _y = getFloorById(floorId).floorYPos;
				pointer.transform.localPosition = new Vector2(_x, _y);
			}
			else
			{
				_log.logErrorFormat("TMapView method_name = setPointer , floorId = {0} , xPosition = {1} ", floorId, xPosition);
			}
		}

		/// <summary>
		/// return current floor index (view) by current floor id (model)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public int getActiveFloorIndexById(int id = -1)
		{
			foreach (var flr in floors)
			{
				if (id == (flr.getSource(TFloor.NAME) as TFloor).id)
				{
					return flr.index;
				}
			}
			// Falls back to index 0 when no floor has the id, so an unknown id cannot be told
			// apart from the first floor.
			return 0;
		}

        public TFloor getFloorById(int id = -1)
		{
            TFloor _flr;
			foreach (var f in floors)
			{
				_flr = f.getSource(TFloor.NAME) as TFloor;
				if (id == _flr.id)
				{
					return _flr;
				}
			}
			// Returns null when no floor view has this id, which setPointer checks before placing
			// the pointer.
			return null;
		}

		public void updatePlaceInfo()
		{
			// Requires connect to have found a TPlaceInfoView child.
			_placeInfo.initTaskPanel();
		}

		private void Awake()
		{
            instance = this;
		}

		private void OnDestroy()
		{
			playerData.OnChanged -= onPlayerVisability;
			_map.playerZone.OnChanged -= onPlayerZoneChanged;
			if (instance == this) instance = null;
		}
	}
}
