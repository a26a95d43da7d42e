/*
 * Runs one kitchen level: it reads the location XML, creates the cooking devices and product
 * items, starts the level with the server, spawns guests through the static TGuest helpers, and
 * reports the result back to the server and then to the view. The order of calls is init, then
 * showNeedItems, which either raises a RESULT_NEED_ITEM event or calls startLevel. After that come
 * the server's levelStart reply (showStartAnimations), showAllEvents and start. When TGuest calls
 * locationComplete, the server's levelComplete reply goes to onSaveDataAndCheckAnimation or
 * onMapEndData, and free tears everything down. Training recipes skip the server and go from init
 * straight to start. Boosters (listBonuses) set cooking, burn and time modifiers, and the
 * heart-blast and magician modes pause together with the kitchen through the shared timers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Engine.Time;
using Engine.Localization;
using Kitchen;
using Server;
using Xmls;
using itemsLib;
using mapLib;
using mstorage;
using Models;
using LitJson;
using app;
using externalLib;
using ui;
using ui.NewShopWindow;
using utils;
using stat;
using sound;
using analytics;
using Zenject;
using Net;
using UnityEngine;

namespace kitchenLib
{
	/// <summary>
	/// Also publishes itself through the static instance field between init and free, so other code
	/// can reach the running kitchen.
	/// </summary>
	public class TKitchen : IObservable
	{
		#region depenancy injection
		/// <summary>
		/// Every other dependency is resolved from this container in the constructor, and device,
		/// item and character objects are created from it too.
		/// </summary>
		private readonly DiContainer _container;
		private readonly ILog _log;
		private readonly TSounds _tSounds;
		private readonly IMUser _user;
		private readonly IRandom _random;
		private readonly IGame _game;
		private readonly ILocalization _localization;
		private readonly GameXmlWrapper _gameXML;
		private readonly IServerFacade _serverFacade;
		private readonly IUIManager _uiManager;
		private readonly StatisticsManagerBriviRio _statisticsManagerBriviRio;
		private readonly ITime _time;
		private readonly app.ILibrary _library;
		private readonly ITimersManager _timersManager;
		private readonly IKitchenCustomizer _kitchenCustomizer;
		#endregion
		
		public TMap map;
		public TLocation loc;
		/// <summary>
		/// Premium item nodes chosen for this level; their id attributes feed analytics, the server
		/// start call and the bonus animation window.
		/// </summary>
		public XmlNode[] listPremium;
		/// <summary>
		/// Premium and bonus nodes joined for the one-time BonusElementAnimationWindow;
		/// showAllEvents nulls it after use.
		/// </summary>
		public XmlNode[] _listItemsEvents;
		private XmlNode[] listBonuses;
		public String trainingRecipeId;
		/// <summary>
		/// Working copy of the location XML; in a training run init replaces it with a generated
		/// one-man, one-recipe document.
		/// </summary>
		public XmlNode locXML;
		/// <summary>
		/// Starts as the number of man elements, but additionalClients overwrites it with the extra
		/// client count.
		/// </summary>
		public int mansCount;
		public int xmlClientCount;
		public int currentClient;
		public int hpCount;
		public int maxHpCount;
		public int essentialDishNeed;
		public int essentialDishId;
		/// <summary>
		/// Product item ids filled by KitchenParsingHelper; each one becomes a plain TItem in init.
		/// </summary>
		public List<int> prodIds = new List<int>();
		/// <summary>
		/// Device ids needed by the recipes plus owned special items and id 100; zeros are removed
		/// and duplicates are skipped when devices are built.
		/// </summary>
		private List<int> techIds = new List<int>();
		/// <summary>
		/// Client positions at which a monster guest appears, rolled in specialGuests;
		/// additionalClients empties this list.
		/// </summary>
		public List<int> monsterAt = new List<int>();
		public List<int> unknownAt = new List<int>();
		private List<TItem> _itemsList;
		/// <summary>
		/// Queue of devices the player lacks but could obtain; showNeedItems works through it from
		/// the front before the level may start.
		/// </summary>
		private List<ItemData> _needItemDev;
		private ItemData _nowNeedItemDev;
		
		/// <summary>
		/// Keeps the most recently built device, except that once it holds the device whose itemId
		/// is ItemIds.DEFAULT_DEVICE it is no longer replaced.
		/// </summary>
		public TItemDevice lastItemDev;
		
		public MainGameView clip;
		public TMyPers myPers;
		public float cookingFactorFromTutorial;
		public float cookingFactor = 1;
		public int gold;
		/// <summary>
		/// Despite its name this holds the star count already earned on the location
		/// (loc.getStars()), and addKeys uses it to reward only new stars.
		/// </summary>
		public int _oldCountGold;
		private bool _firstTime;
		/// <summary>
		/// Server response from levelComplete; onMapEndData reads the star count "s" from it and
		/// passes it to _user.update.
		/// </summary>
		private JsonData _locCompleteServerObject = new JsonData();
		private StatisticData _statisticData;
		/// <summary>
		/// Timer of the magician mode; setPause stops and restarts it so the mode does not run out
		/// while paused.
		/// </summary>
		private Engine.Time.Timer timer;
		/// <summary>
		/// Only resolves dependencies; no level state exists until init is called.
		/// </summary>
		public TKitchen(DiContainer container)
		{
			_container              = container;
			_log                    = _container.Resolve<ILog>();
			_tSounds                = _container.Resolve<TSounds>();
			_user                   = _container.Resolve<IMUser>();
			_random                 = _container.Resolve<IRandom>();
			_game                   = _container.Resolve<IGame>();
			_localization           = _container.Resolve<ILocalization>();
			_gameXML                = _container.Resolve<GameXmlWrapper>();
			_serverFacade           = _container.Resolve<IServerFacade>();
			_uiManager              = _container.Resolve<IUIManager>();
			_statisticsManagerBriviRio = _container.Resolve<StatisticsManagerBriviRio>();
			_time                   = _container.Resolve<ITime>();
			_library                = _container.Resolve<app.ILibrary>();
			_timersManager          = _container.Resolve<ITimersManager>();
			_kitchenCustomizer      = _container.Resolve<IKitchenCustomizer>();
		}

		/// <summary>
		/// Sets the burn flag on every device of the given type, unlike cookDishOnTechnik, which
		/// acts only on the first match; does nothing before init.
		/// </summary>
		public void isDishBurnsOnTechnik(int type, bool value)
		{
			if(_itemsList != null)
			{
				foreach (TItem item in _itemsList)
				{
					if (item is TItemDevice && ((TItemDevice)item).itemType == type)
					{
						((TItemDevice)item).isDishBurns = value;
					}
				}
			}
		}
		
		/// <summary>
		/// Observer callback invoked with (field name, old value, new value) by the paused and
		/// visibility properties.
		/// </summary>
		public Action<string, object, object> OnChanged { get; set; }
		public static TKitchen instance;
		public void setClips(MainGameView view)
		{
			clip = view;
		}

		private Action<KitchenResult> onKitchenEvent;

		/// <summary>
		/// Must be called after setClips, because it reads clip throughout. listBonuses is read
		/// without a null check in googleAnalyticsSend, so it must not be null. A non-empty
		/// trainingRecipeId switches to a training run, which starts at once without the server.
		/// </summary>
		public void init(TMap map, TLocation loc, XmlNode[] listPremium, XmlNode[] listBonuses, string trainingRecipeId, Action<KitchenResult> kitchenCallback)
		{
			instance = this;
			
			this.map                = map;
			this.loc                = loc;
			this.listPremium        = listPremium;
			this.listBonuses        = listBonuses;
			this.trainingRecipeId   = trainingRecipeId;
			
			onKitchenEvent = kitchenCallback;

			// Setting paused first means setPause freezes guests and devices while objects are
			// being built; start later unpauses.
			paused = true;
			locXML = this.loc.location.xml.Clone();
			initBoosters();
			googleAnalyticsSend();
			devtodevAnalyticsSend();
			int mapId = (map.kitchenID == 14 && _user.level > 13)? 0 : map.kitchenID;
            _log.logFormat("map.kitchenID = {0}", map.kitchenID);
			// UI initialization 
			trainingButtonMcVisible = trainingRecipe;
			// Besides training runs, the level label stays visible for players below level 8.
			trainingTextVisible = trainingRecipe || _user.level < 8;
			kitchenUIBackShopButtonVisible = false;

			clip.trainingText       .gameObject.SetActive(trainingTextVisible);
			clip.trainingButton     .gameObject.SetActive(trainingButtonMcVisible);
			clip.backShopButton     .gameObject.SetActive(kitchenUIBackShopButtonVisible);
			clip.startLevelButton   .gameObject.SetActive(kitchenUIBackShopButtonVisible);

			if (trainingRecipe)
			{
				// The training document has a single man and a single prod, so the level ends
				// after one served dish.
				locXML = XmlDataAdapter.nodeFromText(string.Format(
						@"<location><mans count=""1""/><items/><recipes><prod id=""{0}""/></recipes></location>",
						trainingRecipeId));
				XmlNode client = XmlDataAdapter.nodeFromText(string.Format(@"<man pic=""{0}"" id=""{1}"" starttime=""3"" time=""2"" timeout=""60""/>", _random.Range(0, 4), trainingRecipeId));
				XmlDataAdapter.AppendExternalChild(locXML["mans"], client);
				KitchenParsingHelper.createProductsIdsForRecipe(trainingRecipeId, _game.products, prodIds, techIds);

				clip.gamePanels.gameObject.SetActive(false);
			}
			else
			{
				KitchenParsingHelper.createProductsIdsForRecipes(XmlDataAdapter.getChildrenOfType(locXML["recipes"], "prod"), _game.products, prodIds, techIds);
				clip.trainingText.text = app.Game.instance.getText("LEVEL_N") + (this.loc.id + 1);
			}
			// Zero ids come back from the recipe parsing for recipes with no device and must not
			// become devices.
			techIds.RemoveAll(x => x == 0);
			
			mansCount = XmlDataAdapter.getChildrenOfType(locXML["mans"], "man").Count;
			xmlClientCount = mansCount;
			currentClient = 0;
			// A "lost" attribute of 0 means the level has no limit on lost visitors;
			// locationComplete only checks the limit when it is non-zero.
			possibleToLose = XmlDataAdapter.attrAsInt(locXML["mans"], "lost", false);
			maxHpCount = XmlDataAdapter.attrAsInt(locXML, "heart", false);
			specialGuests();
			
			// A missing heart attribute gives three hearts per guest, e.g. 4 men give 12; the next
			// check caps anything outside 1..30 at 30, so 11 men (33) or 0 men (0) both end up at
			// 30.
			if (maxHpCount == 0)
			{
				maxHpCount = mansCount * 3;
			}
			if (maxHpCount < 1 || maxHpCount > 30)
			{
				maxHpCount = 30;
			}
			
			essentialDishNeed = XmlDataAdapter.attrAsInt(locXML["recipes"], "count", false);
			essentialDishId = XmlDataAdapter.attrAsInt(locXML["recipes"], "essentialId", false);
			
			// Hides every child of the items container except flower_mc; the devices and items
			// created below activate their own views.
			for (int i = 0; i < clip.itemsCount(); i++)
			{
				Transform item = clip.items_getChild(i);
				if (item.name != "flower_mc")
				{
					item.gameObject.SetActive(false);
				}
			}
			
			// Special devices listed in the location are added only when the user owns at least
			// one of them.
			XmlElement special = locXML["special"];
			if (special != null)
			{
				XmlNodeList specialChildren = special.ChildNodes;
				for (int j = 0; j < specialChildren.Count; j++)
				{
					XmlNode child = specialChildren[j];
					int itemCode = XmlDataAdapter.attrAsInt(child, "id", false);
					MItem item = _user.items.find(itemCode);
					if (item.count > 0)
					{
						techIds.Add(itemCode);
					}
				}
			}
			// Device 100 is added to every level and is excluded from the missing-item check
			// below.
			techIds.Add(100);
			
			_itemsList = new List<TItem>();
			_needItemDev = new List<ItemData>();
			
			// Tracks handled ids so a device listed twice (for example by two recipes) is built
			// only once.
			List<int> techIdsDone = new List<int>(techIds.Count);
			
			for (int k = 0; k < techIds.Count; k++)
			{
			    int tId = techIds[k];
				if (techIdsDone.Contains(tId))
				{
					continue;
				}
				techIdsDone.Add(tId);

				var itemM = _user.items.find(tId);
				TItem item = null;

				// A missing device is queued only if it can be obtained, that is, if it has a gold
				// or money price or is a gift; other missing devices are still built but not
				// requested.
				if (itemM.code != 100 && itemM.count < 1)
				{
					if (XmlDataAdapter.attrAsInt(itemM.xml, "gold", false) > 0 || XmlDataAdapter.attrAsInt(itemM.xml, "money", false) > 0 || XmlDataAdapter.attrAsBool(itemM.xml, "gift"))
					{
						bool doesNotExist = _needItemDev.Find(x => x.id == itemM.code) == null;
						if (doesNotExist)
						{
							_needItemDev.Add(new ItemData(itemM, _localization));
						}
					}
				}
				
				// On user level 10, location 10, each device except 100 is replaced by the
				// highest-id item of the same type that usePremiumTech finds.
				if (_user.level == 10 && loc.id == 10 && itemM.code != 100)
				{
					itemM = usePremiumTech(itemM.type);
				}
				
				// Double devices are built twice, with the _double index 1 and then 2, so that two
				// stations appear; only the second instance is stored in item.
				if (itemM.isDouble)
				{
					int _double = 0;
					item = newTItemDevice(itemM.code, clip, pressItem, ++_double); //TItemDevice
					item = newTItemDevice(itemM.code, clip, pressItem, ++_double);
				}
				else
				{
					item = newTItemDevice(itemM.code, clip, pressItem, 0);
				}
				
				if (lastItemDev == null || lastItemDev.itemId != ItemIds.DEFAULT_DEVICE)
				{
					lastItemDev = item as TItemDevice;
				}
				
				_itemsList.Add(item);
			}
			
			// Runs after the device loop so its extra needed item is queued behind the devices
			// that are already missing.
			panPurchase();
			
			for (int l = 0; l < prodIds.Count; l++)
			{
				int prodId = prodIds[l];
				MItem itemM = _user.items.find(prodId);
				TItem item = newTItem(itemM.code, clip, pressItem, 0);
				_itemsList.Add(item);
			}
			
			myPers = _container.Resolve<TMyPers>();
			myPers.init(clip);

			// Normal levels first make sure every needed device is owned (showNeedItems may start
			// the level immediately). Training runs go straight to start without a server call.
			if (trainingRecipe == false)
			{
				_statisticsManagerBriviRio.createGameGUID();

				showNeedItems();

				_oldCountGold = loc.getStars();

				_firstTime = !loc.star0;
			}
			else
			{
				start();
			}

			// Places each star marker along the progress bar at gold threshold / gold for three
			// stars, e.g. thresholds 100, 200, 300 give 1/3, 2/3 and the end point. Vector3.Lerp
			// clamps the fraction to 0..1.
			int[] goldForStars = this.loc.location.getGoldForStars();
			for (int p = 0; p < goldForStars.Length; p++)
			{
				float gw = (float)goldForStars[p] / this.loc.location.goldForStar3;
				float markerPosX = Vector3.Lerp(this.clip.progressMarkersStartPoint.position, this.clip.progressMarkersEndPoint.position, gw).x;

				this.clip.starPoints[p].position = new Vector3(markerPosX, this.clip.starPoints[p].position.y);
			}
		}

		private bool _paused;
		public const string field_paused = "paused";
		/// <summary>
		/// The setter acts only on a real change: it applies the pause to all game objects and then
		/// notifies OnChanged with the old and new values.
		/// </summary>
		public bool paused 
		{ 
			get
			{
				return _paused;
			}
			set
			{
				if(_paused != value)
				{
					bool old = _paused;
					_paused = value;
					
					setPause();

					WindowModelHelper.safeCall(OnChanged, field_paused, old, _paused);
				}
			}
		}

		/// <summary>
		/// Pauses or resumes the character, all guests, the heart-blast timer, every device and the
		/// magician timer together, so that none of them advances while the others are frozen.
		/// </summary>
		private void setPause()
		{
			if(myPers != null)
			{
				myPers.pause(_paused);
			}
			TGuest.allGuestsPause(_paused);
			pausePanelHandler(_paused);
			if(_itemsList != null)
			{
				for(int i = 0; i < _itemsList.Count; i++)
				{
					TItemDevice td = _itemsList[i] as TItemDevice; //TItemDevice
					if (td != null)
					{
						td.pause(_paused);
					}
				}
			}
			if(_paused)
			{
				if(timer != null)
				{
					timer.stop();
				}
			}
			else
			{
				if(timer != null)
				{
					timer.start();
				}
			}
		}
		public bool lovedYou {get; private set;}
		public bool isInit { get; private set; }

		/// <summary>
		/// Pauses the heart timer only when it is running and not yet paused, and resumes it only
		/// when it is paused, so repeated calls are harmless.
		/// </summary>
		private void pausePanelHandler(bool isPaused)
		{
			if(isPaused)
			{
				if(_heartsTimer != null && _heartsTimer.isStarted && !_heartsTimer.isPaused)
				{
					_heartsTimer.pause();
				}
			}
			else
			{
				if(_heartsTimer != null && _heartsTimer.isPaused)
				{
					_heartsTimer.resume();
				}
			}
		}

		/// <summary>Перезапускает кухонный уровень тренировки, чтобы не выходить из туториала и левел-апа</summary>
		public void restartTrainingRecipe()
		{
			// The current arguments are copied to locals before free and init run, so that the
			// same level setup and callback are passed back in.
			var _map            = map;
			var _loc            = loc;
			var _listPremium    = listPremium;
			var _listBonuses    = listBonuses;
			var _trainingRecipeId = trainingRecipeId;
			var _onKitchenEvent = onKitchenEvent;
			// Items are reset before free so that devices do not carry cooking state into the
			// rebuilt level.
			_itemsList.ForEach(delegate(TItem item)
			{
				item.Reset();
			});
			free();

			init(_map, _loc, _listPremium, _listBonuses, _trainingRecipeId, _onKitchenEvent);
		}

		/// <summary>
		/// True whenever a training recipe id was supplied; this flag drives every training branch
		/// in the class.
		/// </summary>
		public bool trainingRecipe
		{
			get
			{
				return string.IsNullOrEmpty(trainingRecipeId) == false;
			}
		}
		#region trainingButtonMcVisible + trainingTextVisible + kitchenUIBackShopButtonVisible
		
		private bool _trainingButtonMcVisible;
		public const string field_trainingButtonMcVisible = "trainingButtonMcVisible";
		/// <summary>
		/// Unlike paused, these setters notify OnChanged even when the value has not changed.
		/// </summary>
		public bool trainingButtonMcVisible 
		{ 
			get
			{
				return _trainingButtonMcVisible;
			}
			set
			{
				bool old = _trainingButtonMcVisible;
				_trainingButtonMcVisible = value;
				
				WindowModelHelper.safeCall(OnChanged, field_trainingButtonMcVisible, old, _trainingButtonMcVisible);
			}
		}

		private bool _trainingTextVisible;
		public const string field_trainingTextVisible = "trainingTextVisible";
		public bool trainingTextVisible 
		{ 
			get
			{
				return _trainingTextVisible;
			}
			set
			{
				bool old = _trainingTextVisible;
				_trainingTextVisible = value;
				
				WindowModelHelper.safeCall(OnChanged, field_trainingTextVisible, old, _trainingTextVisible);
			}
		}

		private bool _kitchenUIBackShopButtonVisible;
		public const string field_kitchenUIBackShopButtonVisible = "kitchenUIBackShopButtonVisible";
		public bool kitchenUIBackShopButtonVisible 
		{ 
			get
			{
				return _kitchenUIBackShopButtonVisible;
			}
			set
			{
				bool old = _kitchenUIBackShopButtonVisible;
				_kitchenUIBackShopButtonVisible = value;
				
				WindowModelHelper.safeCall(OnChanged, field_kitchenUIBackShopButtonVisible, old, _kitchenUIBackShopButtonVisible);
			}
		}
		#endregion
		#region interface
		/// <summary>
		/// Finishes the current dish on the first device of the given type only; does nothing if no
		/// device matches or before init.
		/// </summary>
		public void cookDishOnTechnik(int type)
		{
			if(_itemsList == null) return;
			foreach(TItem item in _itemsList)
			{
				TItemDevice td = item as TItemDevice; //TItemDevice
				if (td != null && td.itemType == type) //TItemDevice 
				{
					td.completeRes();
					break;
				}
			}
		}

		/// <summary>
		/// Reports the busy state of the first device of the given type; returns false when there
		/// is none or init has not run.
		/// </summary>
		public bool techIsBusy(int type)
		{
			if(_itemsList != null)
			{
				foreach(TItem item in _itemsList)
				{
					TItemDevice td = item as TItemDevice; //TItemDevice 
					if (td != null && td.itemType == type) //TItemDevice 
					{
						return td.busy;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Called from init without an argument, and again with the item the player has just
		/// obtained. If that item is now owned, the front entry of the queue is dropped. The level
		/// starts once the queue is empty; otherwise the front entry is reported through
		/// onKitchenEvent so that the caller can offer it.
		/// </summary>
		public void showNeedItems(MItem mItem = null)
		{
			if (mItem != null && mItem.count > 0)
			{
				CollectionsAdapter.shift(_needItemDev);
			}

			if (_needItemDev == null || _needItemDev.Count < 1)
			{
				startLevel();
			}
			else
			{
				_nowNeedItemDev = _needItemDev[0];

				_log.logFormat("NEEDED ITEM: {0}", _nowNeedItemDev.id);

				_statisticsManagerBriviRio.addTagPlace = "startlevel";
				
				// The kitchen stays paused after this event; the level only continues when
				// showNeedItems is called again and the queue has emptied.
				onKitchenEvent(new KitchenResult { type = "RESULT_NEED_ITEM", needItemData = _nowNeedItemDev});
			}
		}

		private void closeNeedItems()
		{
			// Closing the message box opens the shop; the kitchen is ended with RESULT_EXIT right
			// away, without waiting for the box.
			_uiManager.showWindow(typeof(TMessageBoxWindow), -1, (sender, result) => toShop()).setData(
					_localization["NO_TECHNIK"],
					_localization["NEED_TECHNIK"] + _nowNeedItemDev.name,
					null
			);
			
			clip.kitchenFinished(new KitchenResult{type = "RESULT_EXIT"});
		}

		private void toShop()
		{
			_uiManager.showWindow(typeof(TNewShopWindow), -1);
			_statisticsManagerBriviRio.addTagPlace = "lobby";
		}

		/// <summary>
		/// Tears down the level: stops sounds, frees the character, reward chests and seated
		/// guests, and resets TGuest's static flags and the heart mode. It also clears the static
		/// instance, so init must run again before the kitchen can be reused.
		/// </summary>
		public void free(bool lose=false) 
		{
			SoundVO soundVO = new SoundVO();
			soundVO.lose = lose;
			WindowModelHelper.safeCall(Game.instance.OnChanged, "STOP_ALL_SOUNDS", soundVO);
			Game.instance.updateMapsLocations(_levelComplete);
			
			if(myPers != null)
			{
				myPers.free();
				myPers = null;
			}
			
			// Chests are freed from the end of the list backwards before the list is cleared.
			for(int i = TGuest.rewardChests.Count - 1; i >= 0; i--)
			{
				TGuest.rewardChests[i].free();
			}
			TGuest.rewardChests.Clear();
			TGuest.gloomMode = false;
			TGuest.showUnknownRecipe = false;
			
			for(int j = 0, len = TGuest.placesMask != null ? TGuest.placesMask.Length : 0; j < len; j++)
			{
				TGuest client = TGuest.placesMask[j];
				if(client != null)
				{
					client.free();
					TGuest.placesMask[j] = null;
				}
			}
			TGuest.withoutOldJapanese = false;
			TGuest.mansXML = null;
			
			instance = null;
			
			if (_heartsTimer != null)
			{
				_heartsTimer.stop();
				_heartsTimer = null;
			}
			_loveModeActivationCounter = 0;
			
			patientGuestsMode = false;
		}
		#endregion		
		/// <summary>
		/// Holds the id attributes of the level's boosters (b) and premium items (i), collected in
		/// startLevel and joined into comma lists for statistics.
		/// </summary>
		public class StatisticData
		{
			public List<int> b = new List<int>();
			public List<int> i = new List<int>();
		}
		
		/// <summary>
		/// Sends the level start to the server with the ids of the bonuses followed by those of the
		/// premium items; on success the server calls showStartAnimations, on failure
		/// errorStarlLevel. Both lists must be non-null here.
		/// </summary>
		private void startLevel()
		{
			_statisticData = new StatisticData();

			var idsArr = new List<string>();

			for (int i = 0; i < listBonuses.Length; i++)
			{
				XmlNode child = listBonuses[i];
				idsArr.Add(XmlDataAdapter.attrAsString(child, "id"));
				_statisticData.b.Add(XmlDataAdapter.attrAsInt(child, "id", false));
			}
			
			for (int j = 0; j < listPremium.Length; j++)
			{
				XmlNode child = listPremium[j];
				idsArr.Add(XmlDataAdapter.attrAsString(child, "id"));
				_statisticData.i.Add(XmlDataAdapter.attrAsInt(child, "id", false));
			}

			_serverFacade.levelStart(showStartAnimations, errorStarlLevel, loc.id.ToString(), String.Join(",", idsArr.ToArray()), loc.isBonusLevel, _statisticsManagerBriviRio.getGameGUID());
		}
		
		/// <summary>
		/// Also used as the error callback of levelComplete. Error "112" gets its own popup; any
		/// other error shows a connection message whose refresh button only logs a warning.
		/// Exceptions thrown while showing the windows are logged rather than passed on.
		/// </summary>
		private void errorStarlLevel(string error)
		{
			_log.logErrorFormat("errorStarlLevel: error={0}", error);

			try
			{
				if (error == "112")
				{
					_uiManager.showWindow(typeof(ErrorPopupWindow), -1).setData(error);
				}
				else
				{
					_uiManager.showWindow(typeof(TMessageBoxWindow), -1, (sender, result) => refreshHandler()).setData(_localization["CONNECTION_ERROR"], _localization["SERVER_ERROR"], _localization["REFRESH"]) ;
				}
			}
			catch(Exception e)
			{
				_log.logException(e);
			}
		}

		private void refreshHandler()
		{
			_log.logWarning("NOT IMPLEMENTED");
		}

		/// <summary>
		/// Runs on the server's levelStart reply. It charges or records the cost of entry, sends
		/// start statistics for normal play, and then moves on to the goals popup or the bonus
		/// animations before start.
		/// </summary>
		private void showStartAnimations(object responseData = null)
		{
			JsonData data = (JsonData)responseData;

			#region собираем данные для учёта расходования предметов
			StatisticsManagerBriviRio.BuyStat res; //определяем валюту, которая расходуется

			// A bonus level is paid in the first currency its XML gives a non-zero price for,
			// checked as money, then gold, then keys; keys are charged even when their price is 0.
			if(loc.isBonusLevel) //1-я валюта - если бонусный уровень
			{
				int money = XmlDataAdapter.attrAsInt(loc.location.xml, "money", false);

				if(money != 0)
				{
					_user.money -= money;
					res = new StatisticsManagerBriviRio.BuyStat {currency = "soft", type = "money", amount = money};
				}
				else
				{
					int gold = XmlDataAdapter.attrAsInt(loc.location.xml, "gold", false);
					if(gold != 0)
					{
						_user.gold -= gold;
						res = new StatisticsManagerBriviRio.BuyStat {currency = "soft", type = "gold", amount = gold};
					}
					else
					{
						int keys = XmlDataAdapter.attrAsInt(loc.location.xml, "keys", false);
						_user.starKeys -= keys;
						res = new StatisticsManagerBriviRio.BuyStat{currency = "unlock", type = "keys", amount = keys};
					}
				}
			}
			else //1-я валюта, если НЕ бонусный уровень
			{
				// Normal levels take the user's new balances from the server reply instead of
				// charging locally; the energy cost is only recorded for statistics.
				_user.update(data);
				if((int)data["u"]["e"] < 10)
				{
					GoogleAnalytics.sendGa("gameProcess", "noProducts", "", 0);
				}
				
				res = new StatisticsManagerBriviRio.BuyStat{currency = "life", type = "energy", amount = XmlDataAdapter.attrAsInt(loc.location.xml, "energy", false)};
			}
			#endregion

			if(!trainingRecipe)
			{
				Game.instance.firstAction(0);
				statisticUseItem(loc.id.ToString(), CollectionsAdapter.join(_statisticData.b, ","), CollectionsAdapter.join(_statisticData.i, ","));
				Game.instance.addStatistics("levelStart", new Dictionary<string, object>() {
					{"levelId", loc.id},
					{"balanceMoney", _user.money},
					{"balanceGold", _user.gold},
					{"balanceKeys", _user.starKeys},
					{"balanceEnergy", _user.energy},
					{"isBonus", loc.isBonusLevel ? 1 : 0}             
				}, true);	
				_statisticsManagerBriviRio.addLevelStartStatistics();
				_statisticsManagerBriviRio.addExpendedItem(res);
				statisticUseItemBriviRio(CollectionsAdapter.join(_statisticData.b, ","), CollectionsAdapter.join(_statisticData.i, ","));
				if(loc.isBonusLevel)
				{
					this._statisticsManagerBriviRio.addTagPlace = "lobby";
					StatisticsManagerBriviRio.BuyStat boughtStat = new StatisticsManagerBriviRio.BuyStat{currency = "bonus", type = "bonus_level", amount = 1};
					_statisticsManagerBriviRio.addBuyingStatistics(res, new StatisticsManagerBriviRio.BuyStat[]{boughtStat}, false);
				}
			}

			// When listPremium is null it is replaced by an empty array, and no event list is
			// built, so showAllEvents goes straight to start.
			if (listPremium != null)
			{
				_listItemsEvents = CollectionsAdapter.concat(listPremium, listBonuses);
			}
			else
			{
				listPremium = new XmlNode[] {}; 
			}
			
			// startWithGoals is static, so the choice stays in effect for every kitchen until
			// other code changes it.
			if(startWithGoals)
			{
				_uiManager.showWindow(typeof(LevelGoalsPopup), -1, (sender, result) => showAllEvents(result));
			}
			else
			{
				showAllEvents();
			}
		}

		private void showAllEvents(object e = null)
		{
			// The bonus animation is only shown to users at level 14 or above who have events. The
			// list is nulled on both paths so the animation plays at most once per start.
			if((_listItemsEvents == null || _listItemsEvents.Length == 0) || _user.level < 14)
			{
				start();
				_listItemsEvents = null;
				return;
			}
			_uiManager.showWindow(typeof(BonusElementAnimationWindow), -1, (sender, result) => start(result)).setData(new object[] { _listItemsEvents });
			_listItemsEvents = null;
		}
		
		public static bool startWithGoals = false;
		/// <summary>
		/// Resets the run's progress and gold and hooks locationComplete as TGuest's end-of-level
		/// callback. It chooses the guest XML template (mans_5 when more than four men are
		/// configured), seats the shuffled guests, unpauses, and starts the time counter if one
		/// exists.
		/// </summary>
		private void start(object e = null)
		{
			progress = new Progress { m = map.id, g = 0, t = 0, p = 0, c = 0, i = new Dictionary<string, int>(), time = _time.getTimer(), loserClients = 0, burnDishes = 0 };
			gold = 0;

			TGuest.onComplete = locationComplete;
			TGuest.resetGuestsCounter();
			TGuest.mansXML = XmlDataAdapter.attrAsInt(locXML["mans"], "count", false) > 4 ? _gameXML["mans_5"].Clone() : _gameXML["mans"].Clone();

			TGuest.clearPlacesMask();
			TGuest.showGuestsList(clip, shuffleXML(locXML["mans"]), pressItem, false, "TKitchen.start", _container);

			paused = false;

			if(TTimeCounter.win != null)
			{
				TTimeCounter.win.setLevelType(loc.doorType);
				TTimeCounter.win.start();
			}
		}
		
		/// <summary>
		/// Static run record reset by start and cleared at the end of onMapEndData; m holds the map
		/// id and g is read as the gold total on the result screens.
		/// </summary>
		public static Progress progress;
		
		public class Progress
		{
			public int m;
			public int g;
			public int t;
			public int p;
			public int c;
			public Dictionary<string,int> i;
			public int time;
			public int loserClients;
			public int burnDishes;
		}

		public static List<String> trainingComplete = new List<string>();

		public bool instantDish = false;
		public int visitorsLost = 0;
		public int essentialDishCount = 0;
		
		public int possibleToLose = 0;
		public bool _levelComplete = false;
		/// <summary>
		/// Called by TGuest when the guests run out. The level counts as complete only if gold
		/// reaches the one-star threshold, lost visitors stay below a non-zero "lost" limit, and a
		/// non-zero essential-dish target is met. For example, a threshold of 100, gold 120, limit
		/// 3 and 3 lost visitors gives a failed level. Training runs return without reporting.
		/// </summary>
		private void locationComplete()
		{
			if (trainingRecipe)
			{
				return;
			}
			
			_levelComplete = gold >= loc.location.goldForStar1;
			if (possibleToLose != 0)
			{
				_levelComplete = _levelComplete && visitorsLost < possibleToLose;
			}
			if (essentialDishNeed != 0)
			{
				_levelComplete = _levelComplete && essentialDishCount >= essentialDishNeed;
			}

			// A failed time-door level offers extra time only once (_askAddTime) and only when no
			// booster time is left; nothing is sent to the server while the offer is open.
			if (!_levelComplete && !_askAddTime && addTime <= 0 && loc.doorType == DoorType.time)
			{
				_askAddTime = true;
				currentFood = null;

				var winModel = _uiManager.showWindow(typeof(TContinuationWindow)).model as ITContinuationModel;
				winModel.setData(true);
				return;
			}

			// Other door types offer three extra clients instead, also once, unless stay is set.
			if (!_levelComplete && !askAdd3Clients && loc.doorType != DoorType.time && stay == false)
			{
				askAdd3Clients = true;

				var winModel = _uiManager.showWindow(typeof(TContinuationWindow)).model as ITContinuationModel;
				winModel.setData(false);
				return;
			}
			// Calling addKeys here also sets _keysForStars, which onMapEndData later passes on.
			_serverFacade.levelComplete(onSaveDataAndCheckAnimation, errorStarlLevel, loc.id.ToString(), gold, _levelComplete, _user.updateTask(progress), loc.isBonusLevel, Json.ToJson(addKeys()), tournamentKitchenCounter, lotteryFish);
			if(TTournamentLobby.active)
			{
				_user.tournamentGameCounter += tournamentKitchenCounter;
			}
		}
		
		/// <summary>
		/// Reports a failed level with negative gold clamped to 0. The success callback does
		/// nothing, so no result screen follows from this path.
		/// </summary>
		public void locationFailed()
		{
			_serverFacade.levelComplete(errorLevelData, errorStarlLevel, loc.id.ToString(), gold < 0 ? 0 : gold, false, _user.updateTask(progress), loc.isBonusLevel, Json.ToJson(addKeys()), tournamentKitchenCounter, lotteryFish);
			if(TTournamentLobby.active)
			{
				Game.instance.user.tournamentGameCounter += tournamentKitchenCounter;
			}
		}

		private void errorLevelData(object serverObj = null)
		{	
		}

		public void ShowUnHappyPers()
		{
			myPers.showHappyPers(null, false);
		}

		/// <summary>
		/// On a win the happy-character animation plays before the LevelCompletePopup opens; a loss
		/// goes straight to onMapEndData.
		/// </summary>
		public void onSaveDataAndCheckAnimation(object data)
		{
			var svData = (JsonData)data;
			_locCompleteServerObject = svData;

			if (_levelComplete)
			{
				myPers.showHappyPers(() => _uiManager.showWindow(typeof(LevelCompletePopup)), _levelComplete);
			}
			else
			{
				onMapEndData();
			}
		}
		
		/// <summary>
		/// Debug win: sets gold to the three-star threshold and grants the bonus rewards locally.
		/// Bonus levels take the bonus3 node from the gameXML bonusLevels entry; other levels take
		/// the location's bonus node. It then runs the normal completion path.
		/// </summary>
		public void CheatLevelWin()
		{
			gold = loc.location.goldForStar3;
			
			XmlElement bonusXML = null;
			if(loc.isBonusLevel)
			{
				XmlNode seqXML = Server.LocalServer.instance.gameXML["bonusLevels"];
				XmlNode levelXML = XmlDataAdapter.findChild(seqXML, x => XmlDataAdapter.attrAsInt(x, "id", false) == loc.id);
				bonusXML = levelXML["bonus3"];
			}
			else
			{
				bonusXML = loc.location.xml["bonus"];
			}

			List<MItem> bonusItems = new List<MItem>();
			foreach(XmlElement item in bonusXML.ChildNodes)
			{
				MItem mItem = Game.instance.user.items.getItem(XmlDataAdapter.attrAsInt(item, "id", false));
				// Device (technic) rewards the user already owns are skipped, while other rewards
				// are granted with at least a count of 1.
				if (mItem != null && mItem.isTechnic && mItem.count > 0)
				{
					continue;
				}
				
				MItem newItem = new MItem(XmlDataAdapter.attrAsInt(item, "id", false), Game.instance.gameXML) {
					count = XmlDataAdapter.attrAsInt(item, "count", false)
				};
				if (newItem.count <= 0)
				{
					newItem.count = 1;
				}
				bonusItems.Add(newItem);
				
				SItem sitem = new SItem();
				sitem.addItem(newItem.code.ToString(), newItem.count);
				sitem.save();
			}
			Game.instance.user.items.add(bonusItems);
			
			if (XmlDataAdapter.attrAsInt(bonusXML, "money", false) > 0)
			{
				int money = XmlDataAdapter.attrAsInt(bonusXML, "money", false);
				Game.instance.user.money += money;
				Server.LocalServer.instance.user.addMoney(money);
			}
			
			// Also satisfies the essential-dish target so the win check in locationComplete
			// passes.
			if (essentialDishId > 0)
			{
				essentialDishCount = essentialDishNeed;
			}
			
			locationComplete();
		}
		
		/// <summary>
		/// Debug loss with gold 0; locationComplete may first open the continuation offer instead
		/// of reporting.
		/// </summary>
		public void CheatLevelLose()
		{
			gold = 0;
			
			locationComplete();
		}


		/// <summary>
		/// Applies the server's level result. Gold and the star count "s" (0 if missing) update the
		/// level record and the balance. The result type sent to the view depends on the player:
		/// below level 9 with at least one star they go on to the next level, a pending lottery
		/// exchange gives LOTTERY, and otherwise RESULT_WIN or RESULT_LOSE.
		/// </summary>
		public void onMapEndData()
		{
			int stars = _locCompleteServerObject != null && JsonDataAdapter.hasOwnProperty(_locCompleteServerObject, "s") ? (int)_locCompleteServerObject["s"] : 0;

			if (gold != 0)
			{
				if (loc.isBonusLevel)
				{
					_user.updateBonusLevel(loc.location, gold, stars);
				}
				else
				{
					_user.updateLevel(loc.location, gold, stars);
				}

				_user.gold += gold;
			}

			_user.update(_locCompleteServerObject);

			// This early path returns before progress is cleared.
			if (_user.level < 9 && stars > 0)
			{
				FinishLevelWindow.calculateBonus(loc, stars, _firstTime, _keysForStars, gold);
				clip.kitchenFinished(new KitchenResult {type = "RESULT_WIN_AND_GO_TO_NEXT", map = map, loc = map.getLevel(loc.id + 1) });
				return;
			}

			if (Game.instance.user.lotteryModel.needExchange)
			{
				clip.kitchenFinished(new KitchenResult {type = "LOTTERY"});
				return;
			}

			if (_levelComplete)
			{
				clip.kitchenFinished(new KitchenResult {type = "RESULT_WIN", map = map, loc = loc, stars = stars, firstTime = _firstTime, checkEssentialDish = essentialDishCount >= essentialDishNeed, addKeys = _keysForStars, oldStarsCount = _oldCountGold, gold = progress.g} );
			}
			else
			{
				clip.kitchenFinished(new KitchenResult {type = "RESULT_LOSE", map = map, loc = loc, stars = stars, firstTime = _firstTime, checkEssentialDish = essentialDishCount >= essentialDishNeed, addKeys = _keysForStars, oldStarsCount = _oldCountGold, gold = progress.g, tournamentCount = tournamentKitchenCounter} );
			}

			progress = null;
		}
		
		private int _keysForStars = 0;
		/// <summary>
		/// Builds the key reward sent with levelComplete and stores it in _keysForStars. On a first
		/// completion (no earlier stars) it adds all stars earned, even 0. Otherwise it adds only
		/// the improvement, e.g. 1 star before and 3 now add 2, while no improvement adds nothing
		/// and leaves _keysForStars as it was.
		/// </summary>
		private Dictionary<string,int> addKeys()
		{
			Dictionary<string,int> addKeys = new Dictionary<string,int>();
			if(_oldCountGold == 0)
			{
				addKeys["900"] = loc.location.getStarsByGold(gold);
				_keysForStars = loc.location.getStarsByGold(gold);
			}
			else if(loc.location.getStarsByGold(gold) - _oldCountGold > 0)
			{
				addKeys["900"] = loc.location.getStarsByGold(gold) - _oldCountGold;
				_keysForStars = loc.location.getStarsByGold(gold) - _oldCountGold;
			}
			return addKeys;
		}

		/// <summary>
		/// Only for user level 3 on location 3: if item 102 is not owned, it is queued as a needed
		/// item and its device is built anyway.
		/// </summary>
		private void panPurchase()
		{
			if (_user.level == 3 && loc.id == 3)
			{
				MItem mItem = _user.items.find(102);
				if (mItem.count > 0)
				{
					return;
				}
				_needItemDev.Add(new ItemData(mItem, _localization));
				
				_itemsList.Add(newTItemDevice(mItem.code, clip, pressItem, 0));
			}
		}

		/// <summary>
		/// Scans all game items whose type attribute equals the argument and returns the user's
		/// item with the highest id; returns null when no item has that type.
		/// </summary>
		public MItem usePremiumTech(int itemCode)
		{
			MItem lastItm = null;
			XmlDataAdapter.foreachChild(_gameXML["items"], itemXML => {
				if (XmlDataAdapter.attrAsInt(itemXML, "type", false) == itemCode) {
					int id = XmlDataAdapter.attrAsInt(itemXML, "id", false);
					if (lastItm == null || id > lastItm.code)
					{
						lastItm = _user.items.find(id);
					}
				}
			}, "item");
			return lastItm;
		}
		
		/// <summary>
		/// Extra time from a booster's time attribute; a positive value stops locationComplete from
		/// offering more time.
		/// </summary>
		public int addTime;
		public XmlNode currentFood = null;
		public bool askAdd3Clients;
		private bool _askAddTime;
		public bool stay;
		
		public void startMenCounterAnimation()
		{
			_log.logWarning("NOT IMPLEMENTED");
		}
		
		private int _loveModeActivationCounter = 0;
		public int lotteryFish = 0;
		public int tournamentKitchenCounter = 0;
		public bool patientGuestsMode;
		#region CLIENT BUTTONS HANDLER
		/// <summary>
		/// Click handler shared by devices, items and guests. An unselected guest shows its
		/// recipes, and the character walks to the clicked object unless it has finished. myPers
		/// must already exist, because it is used without a null check.
		/// </summary>
		private void pressItem(object e = null)
		{
			if(e == null) return;
			TInteractiveObject item = (TInteractiveObject)e;

			TGuest client = item as TGuest;
			if (client != null && !client.select)
			{
				client.showNeedResipies();
			}
			_log.logWarningFormat("TKitchen.pressItem  myPers = {0} ", myPers);
			if (!myPers.complete) { 
				myPers.moveTo(item);
			}
		}
		#endregion
		
		#region specialGuests
		/// <summary>
		/// Rolls where each monster and unknown guest appears, calling _random.Range with from and
		/// to + 1 for each element, and appends the results to monsterAt and unknownAt.
		/// </summary>
		private void specialGuests()
		{
			XmlElement mansXML = locXML["mans"];
			List<XmlNode> monsters = XmlDataAdapter.getChildrenOfType(mansXML, "monster");
			if (monsters != null)
			{
				for (int i = 0; i < monsters.Count; i++)
				{
					int from = XmlDataAdapter.attrAsInt(monsters[i], "from", false);
					int to = XmlDataAdapter.attrAsInt(monsters[i], "to", false);
					monsterAt.Add(_random.Range(from, to + 1));
				}
			}
			
			List<XmlNode> unknowns = XmlDataAdapter.getChildrenOfType(mansXML, "unknown");
			if (unknowns != null)
			{
				for (int i = 0; i < unknowns.Count; i++)
				{
					int from = XmlDataAdapter.attrAsInt(unknowns[i], "from", false);
					int to = XmlDataAdapter.attrAsInt(unknowns[i], "to", false);
					unknownAt.Add(_random.Range(from, to + 1));
				}
			}
		}
		#endregion
		
		public void dishBurned()
		{
			_log.logWarning("NOT IMPLEMENTED");
		}
		
		/// <summary>
		/// Applies booster modifiers; if several bonuses set the same attribute, the last one in
		/// the list wins. dishBurnFactor is read as an integer.
		/// </summary>
		private void initBoosters()
		{
			for (int i = listBonuses != null ? listBonuses.Length : 0, j = 0; j < i; j++)
			{
				XmlNode child = listBonuses[j];
				if(XmlDataAdapter.hasOwnProperty(child, "dishBurnFactor"))
				{
					dishBurnFactor = XmlDataAdapter.attrAsInt(child, "dishBurnFactor", false);
				}
				if(XmlDataAdapter.hasOwnProperty(child, "time"))
				{
					addTime = XmlDataAdapter.attrAsInt(child, "time", false);
				}
				if(XmlDataAdapter.hasOwnProperty(child, "cookingFactor"))
				{
					cookingFactor = XmlDataAdapter.attrAsFloat(child, "cookingFactor");
				}
			}
		}

		public float dishBurnFactor = 1;

		/// <summary>
		/// Sends one Item_select event with all premium and bonus ids and a 1-based level number;
		/// nothing is sent when both lists are empty.
		/// </summary>
		private void devtodevAnalyticsSend()
		{
			List<String> idsArr = new List<string>();
			
			if (listPremium != null)
			{
				for(int p = 0; p < listPremium.Length; p++)
				{
					XmlNode child = listPremium[p];
					idsArr.Add(XmlDataAdapter.attrAsString(child, "id"));
				}
			}
			
			if (listBonuses != null)
			{
				for (int b = 0; b < listBonuses.Length; b++)
				{
					XmlNode child = listBonuses[b];
					idsArr.Add(XmlDataAdapter.attrAsString(child, "id"));
				}
			}
			
			if (idsArr.Count > 0)
			{
				var customParams = new DevToDev.CustomEventParams();
				customParams.AddParam("Item_id", String.Join(",", idsArr.ToArray()));
				customParams.AddParam("Level_number", loc.id + 1);
				DevToDevController.instance.customEvent("Item_select", customParams);
			}
		}

		/// <summary>
		/// Only scans the bonuses and turns on patientGuestsMode when one of them has id 206.
		/// </summary>
		private void googleAnalyticsSend()
		{
			for(int i = 0; i < listBonuses.Length; i++)
			{
				XmlNode child = listBonuses[i];
				if(XmlDataAdapter.attrAsInt(child, "id", false) == 206)
				{
					patientGuestsMode = true;
				}
			}
		}
		/// <summary>
		/// Skips the event when there are no boosters and no items; each list is added only when it
		/// is non-empty.
		/// </summary>
		private void statisticUseItem(String locationId, String boosters, String items) {
			if ((boosters.Length + items.Length) == 0) 
			{
				return;
			}
			var statistics = new Dictionary<string, object>();
			statistics.Add("levelId", locationId);
			if (boosters.Length != 0) 
			{
				statistics.Add("boosters", boosters);
			}
			if (items.Length != 0) 
			{
				statistics.Add("ingredients", items);
			}
			statistics.Add("isBonus", loc.isBonusLevel ? 1 : 0);
			Game.instance.addStatistics("useItem", statistics, false);
		}
		
		/// <summary>
		/// Records every booster and item id as one expended booster each. The ids are merged into
		/// one comma list and parsed back with int.Parse, which works because they were built from
		/// integer attributes.
		/// </summary>
		private void statisticUseItemBriviRio(String boosters, String items) {
			if ((boosters.Length + items.Length) == 0) 
			{
				return;
			}
			
			string itemsStrng = String.Empty;
			
			if (boosters.Length != 0) 
			{
				itemsStrng = boosters;
			}
			
			if (items.Length != 0) 
			{
				itemsStrng = (itemsStrng.Length != 0)? itemsStrng + "," + items: items;
			}
			
			string[] itemsArr = itemsStrng.Split(',');
			
			for (int i = 0; i < itemsArr.Length; i++)
			{
				StatisticsManagerBriviRio.BuyStat res; //определяем валюту, которая расходуется
				res = new StatisticsManagerBriviRio.BuyStat{currency = "booster", type = "booster_" + itemsArr[i], amount = 1};
				
				string subtype = _statisticsManagerBriviRio.checkItemSubtype(int.Parse(itemsArr[i]));
				if(subtype != null)
				{
					res.subtype = subtype;
				}
				_statisticsManagerBriviRio.addExpendedItem(res);
			}			
		}
		
		/// <summary>
		/// Shuffles the passed node in place and returns it, unless the location's mans element has
		/// shuffle="false". Men are re-added in random order, but a first man with pic 13 stays
		/// first. Monsters and unknowns follow in their original order, and child elements of any
		/// other kind are dropped.
		/// </summary>
		public XmlNode shuffleXML(XmlNode xml) {
			if (XmlDataAdapter.attrAsString(locXML["mans"], "shuffle") == "false")
			{
				return xml;
			}
			
			List<XmlNode> mans = XmlDataAdapter.getChildrenOfType(xml, "man");
			List<XmlNode> monsters = XmlDataAdapter.getChildrenOfType(xml, "monster");
			List<XmlNode> unknowns = XmlDataAdapter.getChildrenOfType(xml, "unknown");
			XmlNode resultXML = xml;
			while(resultXML.ChildNodes.Count > 0)
			{
				resultXML.RemoveChild(resultXML.ChildNodes[0]);
			}
			int counter = mans.Count;
			for(int i = 0; i < counter; i++)
			{
				int index;
				if(i == 0 && XmlDataAdapter.attrAsInt(mans[0], "pic", false) == 13)
				{
					index = 0;
				}
				else
				{
					index = _random.Range(0, mans.Count);
				}
				resultXML.AppendChild(mans[index]);
				mans.RemoveAt(index);
			}
			for(int j = 0; j < monsters.Count; j++)
			{
				resultXML.AppendChild(monsters[j]);
			}
			for(int k = 0; k < unknowns.Count; k++)
			{
				resultXML.AppendChild(unknowns[k]);
			}
			return resultXML;
		}
		
		/// <summary>
		/// Accepted extra-time offer: restarts the counter with 15 left, seats guests again, and
		/// takes one of item 201 from the user.
		/// </summary>
		public void addTimeHandler()
		{
			XmlNode node = _gameXML.getItem(201);
			TTimeCounter.win.timeLeft = 0;
			TTimeCounter.win.time = 15;
			TTimeCounter.win.finished = false;
			TTimeCounter.win.start();
			TGuest.showGuestsList(clip, locXML["mans"], pressItem, true, "TKitchen.addTimeHandler", _container);
			Game.instance.user.items.find(XmlDataAdapter.attrAsInt(node, "id", false)).count--;
		}
		
		/// <summary>
		/// Accepted extra-clients offer: adds three clients and clears the monster positions. With
		/// a loss limit, the guests return only if the player was still under the limit, but the
		/// limit grows by three in either case, e.g. limit 2 with 2 lost gives no guests and a
		/// limit of 5.
		/// </summary>
		public void additionalClients()
		{
			xmlClientCount += ADDITIONAL_CLIENTS;
			mansCount = ADDITIONAL_CLIENTS;
			monsterAt = new List<int>();
			if(possibleToLose <= 0)
			{
				TGuest.showGuestsList(clip, locXML["mans"], pressItem, true, "TKitchen.additoonalClients first", _container);
			}
			else
			{
				bool showClients = visitorsLost < possibleToLose;
				possibleToLose += ADDITIONAL_CLIENTS;
				if (showClients)
				{
					TGuest.showGuestsList(clip, locXML["mans"], pressItem, true, "TKitchen.additoonalClients second", _container);
				}
			}
		}
		
		/// <summary>
		/// Length of the heart blast in milliseconds; hpMax turns it into 25 ms ticks.
		/// </summary>
		private const int LOVE_MODE_DURATION = 25000;
		private const int LOVE_MODE_DURATION_MAGICIAN = 2;
		private const int ADDITIONAL_CLIENTS = 3;
		
		/// <summary>
		/// Starts heart blast once, ignored while any love mode is active. Every active guest
		/// except the triggering one is made to love the player, and a timer of 25000 / 25 = 1000
		/// ticks of 25 ms runs. heartsProgress falls from 1 towards 0, e.g. 0.75 after 250 ticks.
		/// </summary>
		public void hpMax(TGuest hpGuest = null)
		{
			if (lovedYou)
			{
				return;
			}
			
			_tSounds.PlaySound(SoundConstants.BOOSTER_HEART_BLUST);
			lovedYou = true;
			_loveModeActivationCounter++;
			for (int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest client = TGuest.placesMask[i];
				if(client != null && client != hpGuest && client.activeClient)
				{
					client.loveYou();
				}
			}

			_heartsProgress = 1f;
			int totalCount = LOVE_MODE_DURATION / 25;
			_heartsTimer = _timersManager.createTimer(25, totalCount);
			_heartsTimer.onTimer += delegate(TimerEvent evt) {
				_heartsProgress = 1f - (float)_heartsTimer.currentCount / (float)totalCount;
			};
			// When the timer completes, the guests go back to normal and the timer reference is
			// cleared, which makes isHeartsBlastActive false.
			_heartsTimer.onTimerComplete += delegate {
				hpMaxReset();
				_heartsTimer = null;
			} ;
			_heartsTimer.start();
			_log.log("Run HeartBlast mode!");
		}

		/// <summary>
		/// Ends heart blast and zeroes hpCount. Guests with a recipe in progress leave loved mode;
		/// the others show their recipes again.
		/// </summary>
		private void hpMaxReset()
		{
			lovedYou = false;
			hpCount = 0;
			for(int i = TGuest.placesMask != null ? TGuest.placesMask.Length : 0, j = 0; j < i; j++)
			{
				TGuest client = TGuest.placesMask[j];
				if(client != null && client.activeClient)
				{
					if(client.getRecipeState > 0)
					{
						client.resetLovedMode();
					}
					else
					{
						client.showRecepies(TimerEvent.TIMER);
					}
				}
			}
		}

		private float _heartsProgress;
		public float heartsProgress
		{
			get
			{
				return _heartsProgress;
			}
		}

		public bool isHeartsBlastActive
		{
			get
			{
				return _heartsTimer != null;
			}
		}

		private Engine.Time.Timer _heartsTimer;

		/// <summary>
		/// Magician recovery, ignored while any love mode is active. The value passed to guests is
		/// -1 for magicianHp below 2, the value itself for 2 or 3, and 0 above 3. The mode ends
		/// after two 1000 ms ticks.
		/// </summary>
		public void hpMaxMagician(int magicianHp, TGuest hpGuest = null)
		{
			if (lovedYou)
			{
				return;
			}
			lovedYou = true;
			
			int hp = -1;
			hp = (magicianHp >= 2 ? magicianHp : hp);
			hp = (magicianHp > 3 ? 0 : hp);

			for (int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest client = TGuest.placesMask[i];
				if(client != null && client != hpGuest && client.activeClient)
				{
					client.magicianHeartsRecovery(hp);
				}
			}

			timer = _timersManager.createTimer(1000, 2);
			timer.onTimerComplete += hpMaxMagicianReset;
			timer.start();
		}

		/// <summary>
		/// Ends the magician mode: guests with a recipe in progress reset their magician hearts,
		/// and the rest show their recipes again.
		/// </summary>
		private void hpMaxMagicianReset(TimerEvent evt)
		{
			timer = null;
			lovedYou = false;
			for(int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest client = TGuest.placesMask[i];
				if(client != null && client.activeClient)
				{
					if (client.getRecipeState > 0)
					{
						client.resetMagicianHearts();
					}
					else
					{
						client.showRecepies(TimerEvent.TIMER);
					}
				}
			}
		}

		/// <summary>
		/// Devices and items come from the container so that they receive their own injected
		/// dependencies, and are then initialised with their id, view, click handler and double
		/// index.
		/// </summary>
		private TItemDevice newTItemDevice(int id, MainGameView clip = null, Action<object> onPress = null, int _double = 0)
		{
			var obj = _container.Resolve<TItemDevice>();
			obj.init(id, clip, onPress, _double);
			return obj;
		}

		private TItem newTItem(int id, MainGameView clip = null, Action<object> onPress = null, int _double = 0)
		{
			var obj = _container.Resolve<TItem>();
			obj.init(id, clip, onPress, _double);
			return obj;
		}
	}
}
