/*
 * Builds one map page from the "maps" xml entry whose id matches. The injected init finds that
 * entry and registers the map's bonus levels, posts and chests. It then shows the page and creates
 * or refreshes the helper characters. show creates one TLocation per level in the
 * locationsfrom..locationsto range. It picks the level where the player should stand, then starts
 * or updates playerZone. The bonus-level list and the character list are static, so every map
 * instance shares them.
 */
using Zenject;
using System;
using Engine;
using kitchenLib;
using Models;
using UnityEngine;
using utils;
using System.Collections.Generic;
using System.Xml;
using LitJson;
using Xmls;
namespace mapLib
{
    public class TMap 
    {
		public readonly int id;

		private readonly GameXmlWrapper _gameXml;
		private readonly TLocationFactory _locationFactory;

		private readonly IPosts _posts;
		private readonly IUnlocksAll _unlocks;
		private readonly IChests _chests;

		private readonly ILog _log;

        /// <summary>
        /// Stays -1 until show picks a location.
        /// </summary>
        private int _currentLevel = -1;
        public int currentLevel
        {
            get
            {
                return _currentLevel;
            }
        }

        private readonly IMUser _user;

        private readonly TMapNavigator _mapNavigator;

		public int kitchenID;

        /// <summary>
        /// When 0 or more and no higher than the user's maxOpenLevelId, show also picks this level.
        /// </summary>
        public static int startLevel = -1;

		public ZonesController playerZone;

		public List<TLocation> locations;

		/// <summary>
		/// Each TMap.init replaces this list, so it holds the bonus doors of the map initialized
		/// most recently.
		/// </summary>
		public static List<TLocation> _bonusLevel;

        public XmlNode mapXML;

        /// <summary>
        /// createCharacters adds or updates entries here and removes none.
        /// </summary>
        public static readonly List<MCharacter> characters = new List<MCharacter>();
        private XmlNode _chiefsHelp;

		public TMap(int mapId, 
        GameXmlWrapper gameXml, 
		TLocationFactory locationFactory, 
		IPosts posts,
		ILog log, 
		IMUser user, 
		TMapNavigator mapNavigator,
		ZonesController playerZone,
		IUnlocksAll unlocksAll, 
		IChests chests)
        {
            this.id = mapId;
			_unlocks = unlocksAll;
			_chests = chests;
			_gameXml = gameXml;
			_locationFactory = locationFactory;

			_posts = posts;
			_log = log;
			_user = user;
            _mapNavigator = mapNavigator;
			this.playerZone = playerZone;
        }

        public IPosts Posts
        {
            get
            {
                return _posts;
            }
        }
		
        [Inject]
        public void init()
        {
            // Every later init step reads mapXML, so this lookup has to come first.
            mapXML = _gameXml["maps"].findChild(x =>
            {
                return x.attrAsInt("id") == id;
            });
            _chiefsHelp = _gameXml["chiefshelp"];
            kitchenID = mapXML.attrAsInt("kitchenID");

            initBonusLevel();
            initPost();
            initChests();
            initUnlocks();
            initClouds(this.id);
            show(true);
            createCharacters();
        }

        private void initClouds(int value)
        {
        }

        private void initUnlocks()
        {
           
        }

        private void initPost()
        {
            foreach (XmlNode post in _posts.xml.ChildNodes)
            {
                _posts.addPost(post.attrAsInt("id"), this.id);
            }
        }

        private void initChests()
        {
            if(_chests == null)
			{
                return;
            }
            // A chest joins the map when its start or its end level falls inside the map's range.
            // With a range of 20–39, a chest for 15–25 joins through its end, and one for 40–50
            // does not.
            int from = mapXML.attrAsInt("locationsfrom");
			int to = mapXML.attrAsInt("locationsto");

			XmlNode xml = _chests.xml;
			int i = 0;
			int len = xml.ChildNodes.Count;
			
			for (; i < len; ++i)
			{
				XmlNode temp = xml.ChildNodes[i];
                int id = temp.attrAsInt("id");
				int levelStart = temp.attrAsInt("level_start");
				int levelEnd = temp.attrAsInt("level_end");
				
				if ((from <= levelStart && levelStart <= to) ||
				    from <= levelEnd && levelEnd <= to)
				{
                    _chests.addChest(id);
				}
			}

		}

        public void UpdateCharacterStates()
        {
            // The ids are comma separated; empty pieces, such as after a trailing comma in "3,5,",
            // are skipped, and ids with no matching character are ignored.
            var helps = mapXML["helps"].attrAsString("id").Split(',');
            for(int i = 0; i < helps.Length; ++i)
            {
                if(helps[i] != string.Empty)
                {
                    MCharacter chef = characters.Find(c => c.id.ToString() == helps[i]);
                    if(chef != null)
                        chef.UpdateLocalState(_user.level);
                }
            }
        }

        private void createCharacters()
        {
            // An id needs an entry in chiefshelp. It then creates a new character or refreshes the
            // existing shared one with that xml.
            var helps = mapXML["helps"].attrAsString("id").Split(',');
            for(int i = 0; i < helps.Length; ++i)
            {
                if(helps[i] != string.Empty)
                {
                    XmlNode character = _chiefsHelp.findChild(x => { return x.attrAsString("id") == helps[i]; });
                    if(character != null)
                    {
                        MCharacter chef = characters.Find(c => c.id.ToString() == helps[i]);
                        if(chef == null)
                        {
                            chef = new MCharacter(character);
                            characters.Add(chef);
                        }else
                            chef.updateXML(character);
                    }
                }
            }
        }

        private void initBonusLevel()
        {
            _bonusLevel = new List<TLocation>();
			// The helper calls back once per bonus level id, and each call adds a door to the
			// shared list.
			TMapHelper.initBonusLevel(mapXML, (levId)=>{
				TLocation loc = _locationFactory.Create(this, levId, true);
				_bonusLevel.Add(loc);
			});
        }

		public void showAchievement()
		{
			if (TMapView.instance != null)
			{
				TMapView.instance.updatePlaceInfo();
				
			}
		}

		/// <summary>
		/// Timers of the old doors are stopped and a new list is built. A door is picked when it is
		/// the max open level, updatePlayer is set and it is not already current, or when it is a
		/// valid startLevel. For example, with range 20–39, maxOpenLevelId 25, updatePlayer true
		/// and defaultPage -1, the current level and the shown level both become 25, and
		/// defaultPage becomes this map's id.
		/// </summary>
		public void show(bool updatePlayer = false)
		{

			clear();

			int showLevelId = -1;
			locations = new List<TLocation>();
			int from = mapXML.attrAsInt("locationsfrom");
			int to = mapXML.attrAsInt("locationsto");

			for (int i = from; i <= to; ++i)
			{   
				TLocation loc = _locationFactory.Create(this, i, false);
                locations.Add(loc);
				if ((loc.id == _user.maxOpenLevelId && updatePlayer && _currentLevel != loc.id) || (startLevel >= 0 && loc.id == startLevel && startLevel <= _user.maxOpenLevelId))
				{
					if(startLevel < 0 || _currentLevel < startLevel)
						_currentLevel = loc.id;

					if(_mapNavigator.defaultPage == -1)
					{	
						showLevelId = _user.maxOpenLevelId;
						_mapNavigator.defaultPage = id;
					}else{
						showLevelId = _user.currentLevelId;
					}
                    if(mapXML.attrAsInt("locationsfrom") == _user.level)
					{	
                        if(startLevel < 0)
                        {
                            showLevelId = currentLevel;
                            _user.currentLevelId = currentLevel;
                        }

                    }
				}			
			}

			// The chosen door is looked up once every door of this page exists; none chosen, or one
			// on another map, gives null, and the player is placed outside the shown floors.
			TLocation showLocation = getLevel(showLevelId);

			// A page is shown only once some map has claimed the default page.
			if(_mapNavigator.defaultPage != -1)
				_mapNavigator.showPage(id);

			// The first show binds the zone to this map and the chosen door; later shows only
			// refresh it.
			if(!playerZone.isInit)
			{
				playerZone.init(this, showLocation);
			}else{
				playerZone.updateState(updatePlayer);
			}
		}
		
		public void clear()
		{
			// Does nothing before the first show, because locations is still null then.
			for (int i = 0, len = locations != null ? locations.Count : 0; i < len; ++i)
			{
				locations[i].free();
			}
		}

		/// <summary>
		/// Requires show to have built locations, and returns null when no door has the id.
		/// </summary>
		public TLocation getLevel(int id)
		{
            return locations.Find(x => x.id == id);
        }

        /// <summary>
        /// A bonus door without data is opened once maxOpenLevelId passes its openingLevel: with
        /// openingLevel 15, 16 opens it and 15 does not. The result, possibly null, goes to update,
        /// which skips null.
        /// </summary>
        public static void updateBonusLevel()
        {
            for(int i = 0; i < _bonusLevel.Count; ++i){
                TLocation level = TMap._bonusLevel[i];
                JsonData mapData = app.Game.instance.user.getBonusLevelData(level.id);
                if(mapData == null && app.Game.instance.user.maxOpenLevelId > level.location.xml.attrAsInt("openingLevel")){
                    mapData = app.Game.instance.user.openBonusLevel(level.id);  
                }
                level.update(mapData);
            }
        }
    }
}
