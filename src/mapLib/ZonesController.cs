/*
 * Abstract base for map floor controllers. init reads the floor range from the map XML, creates
 * one floor per number in that range through the floor factory, and records the start location.
 * Subclasses implement placing and moving the player. Floor lookups read the list built by init,
 * so init must run first. The player is field-injected and may be absent; in that case the floor
 * id reads as 0 and writes are dropped.
 */
using System;
using System.Collections.Generic;
using Engine;
using utils;
using Zenject;

namespace mapLib
{
    public abstract class ZonesController : IObservable
    {
        /// <summary>
        /// Static, so these values are shared by every controller.
        /// </summary>
        public static bool isTutorialLevelEnded;
        public static int goToLevel = -1;

        public const string field_setPointerPosition = "setPointerPosition";
        public const string field_setPointerVisability = "setPointerVisability";

        [Inject]
        protected TPlayer _player;
        protected TLocation _startLocation;
        protected int _floorsFrom;
        protected int _floorsTo;
        protected TMap _map;
        protected List<TFloor> _zones;
        protected bool _fromLowerFloor;

        protected readonly TFloorFactory _floorFactory;
        protected readonly TMapNavigator _mapNavigator;
        protected readonly ILog _log;

        public ZonesController(TFloorFactory floorFactory, ILog log, TMapNavigator mapNavigator)
        {
            _floorFactory = floorFactory;
            _log = log;
            _mapNavigator = mapNavigator;
        }

        public abstract void updateState(bool needGoToLevel);
        public abstract void setStartPlayerPosition();
        public abstract void setStartPlayerPosition(TLocation location);
        public abstract void gotoLevel(TLocation location, Action onMove = null);

        public int playerFloorID
        {
            get { return _player != null ? _player.currentFloorID : 0; }
            set
            {
                if (_player != null)
                    _player.currentFloorID = value;
            }
        }

        public TLocation startLocation
        {
            set { _startLocation = value; }
        }

        public int startLocationId
        {
            // -1 when no start location is set.
            get { return _startLocation != null ? _startLocation.id : -1; }
        }

        public int floorsFrom
        {
            get { return _floorsFrom; }
        }

        public int floorsTo
        {
            get { return _floorsTo; }
        }

        public Action<string, object, object> OnChanged { get; set; }

        public bool isInit { get; set; }

        public virtual void init(TMap map, TLocation startLoc)
        {
            _map = map;
            _zones = new List<TFloor>();
            _floorsFrom = map.mapXML.attrAsInt("floorsFrom");
            _floorsTo = map.mapXML.attrAsInt("floorsTo");

            // Both ends are inclusive: floorsFrom 3 and floorsTo 5 create floors 3, 4 and 5 at
            // list positions 0, 1 and 2.
            for (int i = _floorsFrom; i <= _floorsTo; i++)
            {
                TFloor floor = _floorFactory.Create(this, map, i);
                _zones.Add(floor);
            }

            _startLocation = startLoc;
            isInit = true;
        }

        public void setFromLowerFloor(bool fromLowerFloor)
        {
            _fromLowerFloor = fromLowerFloor;
        }

        public TFloor getFloorByIndex(int index)
        {
            // index is a list position, not a floor number: with floors starting at 3, index 0
            // returns floor 3, and an index past the end throws.
            return _zones[index];
        }

        public TFloor getFloorByLevel(TLocation location)
        {
            if (location != null)
            {
                foreach (TFloor floor in _zones)
                {
                    // Returns the first floor that claims the location, or null for a null
                    // location or when no floor claims it.
                    if (floor.isFloorLevel(location))
                        return floor;
                }
            }
            return null;
        }

        public int getLastFloorId()
        {
            int result = -1;
            for (int i = 0; i < _zones.Count; i++)
            {
                // The last active floor in list order wins; -1 means no floor is active.
                if (_zones[i] != null && _zones[i].isActive)
                    result = _zones[i].id;
            }
            return result;
        }
    }
}
