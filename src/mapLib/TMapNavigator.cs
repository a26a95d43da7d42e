/*
 * Tracks the current map page, creates each page's TMap on demand and keeps a table from global
 * floor numbers to map ids. The injected init builds that table and an empty slot per page,
 * creates the map for maxEnabledMap and shows the starting page. Floor navigation either scrolls
 * the current map or switches map, keeping the target floor in goToFloor. Events from the user and
 * from Game named "openUnlock" or "updateMapsLocations" lead to updateMapsLocations. That method
 * redraws the maps that hold the current level, rebinds the door views and refreshes posts,
 * unlocks and bonus doors.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Kitchen;
using kitchenLib;
using Models;
using UnityEngine;
using Zenject;
using app;
using utils;
using Xmls;

namespace mapLib
{
    public class TMapNavigator : IObservable
    {
        [Inject]
        private DiContainer Container = null;

        public readonly int pageCount;
        private readonly GameXmlWrapper _gameXml;
        private readonly IMUser _user;
        private readonly TMapFactory _mapFactory;
        private readonly ILog _log;
        private readonly IPosts _posts;
        private readonly IUnlocksAll _unlocks;
        private readonly TSounds _tSounds;

        private int _prevMapId;
        public int prevMapId
        {
            get
            {
                return _prevMapId;
            }
        }

        private static bool moveAutobusToNewMap = false;

        /// <summary>
        /// One slot per page, null until initCurrentMap creates that map.
        /// </summary>
        public List<TMap> maps = new List<TMap>();
        /// <summary>
        /// The index is a global floor number and the entry is its map id. Map 0 with floors 0–4
        /// and map 1 with floors 5–9 give [0,0,0,0,0,1,1,1,1,1].
        /// </summary>
        private List<int> _floorsMapIds = new List<int>();

        /// <summary>
        /// Stays -1 until the first TMap.show claims it with that map's id.
        /// </summary>
        public int defaultPage = -1;
        public Action<string, object, object> OnChanged {get; set; }

        public const string field_centerLevel = "centerLevel";
        public const string field_currentMapId = "currentMapId";
        public const string field_scrollMapToFloor = "scrollMapToFloor";

        private int _currentMapId;
        private int _currentPage;
        private int _goToFloor = -1;

        public TMapNavigator(int pageCount, 
            GameXmlWrapper gameXml,
            IMUser user,
            TMapFactory mapFactory,
            ILog log,
            IPosts posts,
            IUnlocksAll unlocks,
            TSounds tSounds)
        {
            this.pageCount = pageCount;
            _gameXml = gameXml;
            _user = user;
            _mapFactory = mapFactory;
            _log = log;
            _posts = posts;
            _unlocks = unlocks;
            _tSounds = tSounds;
            _prevMapId = 0;

            // The constructor subscribes to both sources, so the navigator listens from the moment
            // it is built.
            user.OnChanged += openUnlock;
            Game.instance.OnChanged += openUnlock;
        }

        public int currentMapId
        {
            get
            {
                return _currentMapId;
            }
            set
            {
                _currentMapId = value;
            }
        }

        public int goToFloor{
            get{
                return _goToFloor;
            }
        }

        public TMap currentMap
        {
            get
            {
                return maps[_currentMapId];
            }
        }

        /// <summary>
        /// One page past the unlock count, capped at the last page: unlockCount 2 with pageCount 3
        /// gives min(3, 2) = 2.
        /// </summary>
        public int maxEnabledMap {
            get {
                return Mathf.Min(_user.unlockCount + 1, pageCount - 1);
            }
        }

        public void reset(){
            _currentMapId = 0;
        }

        public bool isLastMap
        {
            get
            {
                return currentMapId == pageCount - 1;
            }
        }

        private void openUnlock(string type, object arg2, object arg3)
        {
            switch(type){
                case "openUnlock":
                case "updateMapsLocations":
                    TUpPanel.instance.startDynamicOffer();
                    // Both extra arguments are cast to bool, so these events must carry booleans.
                    updateMapsLocations((bool)arg2, (bool)arg3);
                    break;
            }
        }

        [Inject]
        public void init()
        {
            // initFloors must run first: it adds the null slots that initCurrentMap writes into by
            // index.
            initFloors();
            initCurrentMap(maxEnabledMap);
            show(defaultPage >= 0 ? defaultPage : currentMapId);
        }
        
        /// <summary>
        /// A new TMap is built on each call and replaces whatever was in the slot; listeners get
        /// the old and new map ids.
        /// </summary>
        private void initCurrentMap(int mapId){
            TMap map = _mapFactory.Create(mapId);
            maps[mapId] = map;
            int oldMapId = _currentMapId;
            currentMapId = mapId;
            _currentPage = mapId;
            WindowModelHelper.safeCall(OnChanged, field_currentMapId, oldMapId, _currentMapId);
        }

        private void initFloors(){
            XmlNode mapXML = _gameXml["maps"];
            _floorsMapIds.Clear();
            for(int i = 0; i < pageCount; ++i){
                maps.Add(null);
                XmlNode map = mapXML.findChild(x =>
                {
                    return x.attrAsInt("id") == i;
                });
                int floorFrom = map.attrAsInt("floorsFrom");
                int floorTo = map.attrAsInt("floorsTo");
                // Each map adds one entry per floor from floorsFrom to floorsTo, so global floor
                // numbers follow page order.
                for(int j = floorFrom; j <= floorTo; ++j){
                    _floorsMapIds.Add(i);
                }
            }
            TBuildingNavigation buildingNavigation = Container.Resolve<TBuildingNavigation>();
            // The building navigation is told the total floor count across all pages.
            buildingNavigation.init(_floorsMapIds.Count);
        }

        /// <summary>
        /// A floor outside the table is ignored. On the current map, a given localFloor turns the
        /// global floor into a local index: global 7 with localFloor 5 scrolls to 2. For another
        /// map the local index is kept in _goToFloor and that map is created.
        /// </summary>
        public void onClickGoToFloor(int globalFloor, int localFloor = -1){
            int mapID = _floorsMapIds.Count > globalFloor ? _floorsMapIds[globalFloor] : -1;
            
            if(mapID != -1){
                if(currentMap.id == mapID){
                    if(localFloor != -1){
                        int floor = globalFloor >= localFloor ? (globalFloor - localFloor) : globalFloor;
                        showLocalFloor(floor);
                    }else{
                        showFloor(globalFloor);
                    }
                }else{
                    _goToFloor = globalFloor >= localFloor ? (globalFloor - localFloor) : globalFloor;
                    initCurrentMap(mapID);
                }
                _log.log("show map" + mapID + " and floor " + globalFloor);
            }
        }

        public void showFloor(int id){
            WindowModelHelper.safeCall(OnChanged, field_scrollMapToFloor, null, id);
        }

        private void showLocalFloor(int id){

            WindowModelHelper.safeCall(OnChanged, field_scrollMapToFloor, null, id);
        }

        public void centerOnLevel(TLocation loc){
            TFloor floor = currentMap.playerZone.getFloorByLevel(loc);
            // Falls back to floor 0 when the level has no floor, and passes the zone's first floor
            // as the offset.
            int floorId = 0;
            if (floor != null)
            {
                floorId = floor.id;
            }
            onClickGoToFloor(floorId, currentMap.playerZone.floorsFrom);
        }

        public int getShowedFloorID(){
            // Gives 0 when there is no map or no zone to ask.
            if(currentMap == null || currentMap.playerZone == null)
                return 0;
            return currentMap.playerZone.playerFloorID;
        }

        public void activeFloor(){
            onClickGoToFloor(currentMap.playerZone.playerFloorID, currentMap.playerZone.floorsFrom);
        }

        private void isLoggedIn(bool obj)
        {
            _log.log("[ Game - > isLoggedIn ] " + obj);
            if(obj)
            {
                
            }
        }
        
        public void prevMap()
        {
            // Bounded below by page 0, and the page being left is recorded as the previous one.
            if(currentMapId > 0)
            {
                _prevMapId = currentMapId;
                initCurrentMap(currentMapId - 1);
            }
        }
        
        public void nextMap()
        {
            // Bounded above by maxEnabledMap, so pages past the unlocks cannot be reached.
            if(currentMapId < maxEnabledMap)
            {
                _prevMapId = currentMapId;
                initCurrentMap(currentMapId + 1);
            }
        }

        public void showPage(int page){
            show(page);
        }
        
        private void show(int page){
            _currentPage = page;
            // Announces the page on Game's OnChanged rather than on this navigator's own.
            WindowModelHelper.safeCall(Game.instance.OnChanged, "MAP_NAVIGATOR_SHOW_PAGE", page, null);
        }
        
        public void updateMapsLocations(bool updatePlayer = false, bool tweenForward = false){
            // Without tweenForward, each created map holding the current level is redrawn and its
            // views rebound. With it, the current level jumps to the max open level and the next
            // page is entered if allowed. In both cases the shared refresh below follows.
            if(!tweenForward)
            {
                for (int i = 0; i < maps.Count; i++)
                {
                    TMap m = maps[i];
                    if (m != null && m.getLevel(Game.instance.user.currentLevelId) != null)
                    {
                        m.show(updatePlayer);
                        updateDoorsData(m);
                    }
                }
            }
            else
            {
                moveAutobusToNewMap = true;
                Game.instance.user.currentLevelId = Game.instance.user.maxOpenLevelId;
                nextMap();
            }
            setPointerPosition(updatePlayer);
            currentMap.UpdateCharacterStates();
            _posts.updatePosts(Game.instance.user.level);
            _unlocks.updateUnlocks(Game.instance.user.level);
            TMap.updateBonusLevel();

            // The page is announced again after the refresh so the view redraws it.
            WindowModelHelper.safeCall(Game.instance.OnChanged, "MAP_NAVIGATOR_SHOW_PAGE", _currentPage, null);
            TBuildingNavigation buildingNavigation = Container.Resolve<TBuildingNavigation>();
            buildingNavigation.changePlayerInfo();
        }

        /// <summary>
        /// Bonus door views take the shared bonus list in order, and the other views take
        /// map.locations in order, so view order must match list order. Floor views are then bound
        /// by index.
        /// </summary>
        private void updateDoorsData(TMap map){
            if(TMapView.instance == null)
            {
                return;
            }
            Door[] doors = TMapView.instance.doors;
            int locId = 0;
            int bonusId = 0;
            for (int i = 0; i < doors.Length; i++)
            {
                Door d = doors[i];
                if (d.isBonus)
                {
                    d.reconnect(TMap._bonusLevel[bonusId]);
                    bonusId += 1;
                }
                else
                {
                    d.reconnect(map.locations[locId]);
                    locId += 1;
                }
            }
            TFloorView[] floors = TMapView.instance.floors;
            for (int i = 0; i < floors.Length; ++i)
            {
                floors[i].connect(map.playerZone.getFloorByIndex(i), i);
            }
        }
        public void activateCharacterGift()
        {
            if(_availableCharacter != null)
                _availableCharacter.activateGiftAnimation();
        }

        private void setPointerPosition(bool needCenterOnPlayer){
        }

        private ChefInMap _availableCharacter;
        public ChefInMap availableCharacter
        {
            get{
                return _availableCharacter;
            }
            set{
                _availableCharacter = value;
            }
        }

        /// <summary>
        /// Scans the created maps in page order. x is the last floor id that a zone reports as
        /// other than -1, and y is floorsFrom of the last created map.
        /// </summary>
        public Vector2 getLastOpenedFloorId()
        {
            int id = 0;
            XmlNode mapXML = _gameXml["maps"];
            int floorsFrom = 0;
            for(int i = 0; i < maps.Count; i++)
            {
                if(maps[i] != null)
               {
                    if (maps[i].playerZone.getLastFloorId() != -1)
                    {
                        id = maps[i].playerZone.getLastFloorId();
                    }
                    XmlNode map = mapXML.findChild(x =>
                    {
                        return x.attrAsInt("id") == i;
                    });
                    floorsFrom = map.attrAsInt("floorsFrom");
                }
            }
            return new Vector2(id, floorsFrom);
        }
    }
}
