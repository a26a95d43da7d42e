/*
 * Backs the pre-level window. setData copies the chosen level's ids and star gold thresholds out
 * of a StartKitchenData, and every later call reads that stored data. getRecipes, getPremiumItems
 * and getBoosters build the option lists from the location XML and the game XML, and getRewards
 * turns a "bonusN" node into RewardData entries. play checks the resources the level needs; if any
 * is short it opens a bank, purchase or energy window and returns. Otherwise it sets the static
 * goals flag and closes the window with a PLAY Result. The other actions close the window with
 * their own Result type for the caller to handle.
 */
using Engine;
using Engine.Ext;
using itemsLib;
using System;
using System.Collections.Generic;
using System.Xml;
using Xmls;
using utils;
using mapLib;
using Social;
using Engine.Localization;
using Zenject;
using Models;
using kitchenLib;
using buy;
using app;

namespace Kitchen
{
	public class StartLevelModel : IStartLevelModel
	{
		private readonly IUIManager _uiManager;
		private readonly GameXmlWrapper _gameXml;
		[Inject]
		private readonly Net.IServerFacade _serverFacade;
		/// <summary>
		/// _serverFacade is field-injected, so the bank calls in play receive the bound facade.
		/// </summary>
		private readonly IMUser _user;

		[Inject]
		private readonly ISocialManager _socManager;
		
		[Inject]
		private readonly ILocalization _localization;

		[Inject]
		private DiContainer _container;

		[Inject]
		private ILog _log;

		/// <summary>
		/// Null until setData runs; the list getters, play, checkTutorialAndGoals and getRewards
		/// all dereference it, so setData must come first.
		/// </summary>
		private StartKitchenData _startKitchenData;


		public StartLevelModel(IUIManager uiManager, GameXmlWrapper gameXML, IMUser user)
		{
			_uiManager = uiManager;
			_gameXml = gameXML;
			_user = user;
		}

		/// <summary>
		/// Holds the location id, not the user's level; the presenter passes it as a string to
		/// fetch friends for a challenge.
		/// </summary>
		public int level { get; private set; }
		public int location { get; private set; }
		/// <summary>
		/// Set only by challengeFriend, just before the window closes with CHALLANGE, so the
		/// window's caller can read it after the close.
		/// </summary>
		public string challengeUid { get; private set; }

		/// <summary>
		/// Kept as strings, converted once in setData from the location's numeric thresholds.
		/// </summary>
		public string goldForStar1 { get; private set;}
		public string goldForStar2 { get; private set;}
		public string goldForStar3 { get; private set;}

		public StartKitchenData startKitchenData { get { return _startKitchenData; } }

		public Action<string , object , object > OnChanged { get; set; }

		public void init()
		{

		}

		public void setData(StartKitchenData startKitchenData)
		{
			_startKitchenData = startKitchenData;
			// The names cross over: level takes the location id and location takes the map id.
			level = _startKitchenData. location.id;
			location = _startKitchenData.map.id;

			goldForStar1 = _startKitchenData.location.location.goldForStar1.ToString();
			goldForStar2 = _startKitchenData.location.location.goldForStar2.ToString();
			goldForStar3 = _startKitchenData.location.location.goldForStar3.ToString();
		}

		public void fbLogin(Action<bool> callback)
		{
			_socManager.login(callback);
		}
		
		public bool isFbConnected { get { return _socManager.isLoggedIn; } }

		public List<XmlNode> getRecipes()
		{
			var location = _startKitchenData.location;

			// The location XML must have a "recipes" element; XmlNode's string indexer returns
			// null when it is missing, and the next line would then throw.
			var recipesNode = location.location.xml["recipes"];
			var list = TItem.findDataItems(recipesNode.ChildNodes);

			// Location id 12 keeps the XML order; every other location sorts ascending by openAt,
			// so openAt values 5, 2 become 2, 5. List.Sort is not stable, so items with equal
			// openAt may change places.
			if (location.id != 12)
			{
				list.Sort((x, y) => {
					int xOpenAtLevel = XmlDataAdapter.attrAsInt(x, "openAt");
					int yOpenAtLevel = XmlDataAdapter.attrAsInt(y, "openAt");
					return xOpenAtLevel - yOpenAtLevel;
				});
			}

			return list;
		}

		
		/// <summary>
		/// Works like getRecipes but reads the "premium" element, which must likewise exist.
		/// </summary>
		public List<XmlNode> getPremiumItems()
		{
			var location = _startKitchenData.location;
			var permiumNode = location.location.xml["premium"];

			var list = TItem.findDataItems(permiumNode.ChildNodes);

			if (location.id != 12)
			{
				list.Sort((x, y) => {
					int xOpenAtLevel = XmlDataAdapter.attrAsInt(x, "openAt");
					int yOpenAtLevel = XmlDataAdapter.attrAsInt(y, "openAt");
					return xOpenAtLevel - yOpenAtLevel;
				});
			}

			return list;
		}
		
		/// <summary>
		/// Filters the game XML items whose type is "boost". Each one must pass every check below,
		/// in order, to be offered.
		/// </summary>
		public List<XmlNode> getBoosters()
		{
			var location = _startKitchenData.location;
			var list = new List<XmlNode>();

			var items = _gameXml.getItemsWithTypeAttribute("boost");

			for (int i = 0; i < items.Count; i++) 
			{
				var item = items[i];
				var id = XmlDataAdapter.attrAsInt(item, "id");

				// Items with id 99 or below are never offered here.
				if (id <= 99)
				{
					continue;
				}

				var levelRequired = XmlDataAdapter.attrAsInt(item, "level");

				if(levelRequired > _user.level)
				{
					continue;
				}

				// Bonus levels skip this check. For example, an item with level 20, a user at
				// level 25 and location id 15 is dropped on a normal level but kept on a bonus
				// level.
				if (!location.isBonusLevel && levelRequired > location.id)
				{
					continue;
				}

				// Timed boosters (time above 0) are offered only when the location itself has a
				// positive time attribute.
				if(XmlDataAdapter.attrAsInt(item, "time") > 0 && XmlDataAdapter.attrAsInt(location.location.xml, "time") <= 0)
				{
					continue;
				}

				list.Add(item);
			}

			return list;
		}
		
		public void play(XmlNode[] boosters, XmlNode[] premium)
		{
			var locationXml = _startKitchenData.location.location.xml;

			//if is bonus level - normal conditions
			if(_startKitchenData.location.isBonusLevel )
			{
				// Bonus levels check money, then gold, then star keys. The first shortfall opens
				// one screen and returns, so the level does not start. BankModel.show gets false
				// for money and true for gold, and runs only once the online check passes.
				if(Game.instance.user.money < XmlDataAdapter.attrAsInt(locationXml, "money") )
				{
					OnlineChecker.checkOnline( () => 
						BankModel.show(false, _uiManager, -1, _serverFacade)
					);

					return;
				}

				if(Game.instance.user.gold < XmlDataAdapter.attrAsInt(locationXml, "gold") )
				{
					OnlineChecker.checkOnline( () => 
						BankModel.show(true, _uiManager, -1, _serverFacade)
					);

					return;
				}

				if(Game.instance.user.starKeys < XmlDataAdapter.attrAsInt(locationXml, "keys") )
				{
					// Item 900 is wrapped as a "pack" ItemData and handed to a Buy resolved from
					// the container, rather than opening the bank.
					var item = Game.instance.gameXML.getItem(int.Parse("900"));

					var it = new ItemData(item, _localization , "pack");
					var buy = _container.Resolve<Buy>();
					buy.item(it);

					return;
				}		

			}
			else
			{
				// check energy
				if (Game.instance.user.energy < XmlDataAdapter.attrAsInt(locationXml, "energy")
					&& Game.instance.user.unlimitedEnergyTime <= 0)
				{
					// Normal levels need enough energy unless unlimited energy time is still
					// positive. The energy window opens with closeWin set, and play stops there.
					var buyEnWin = (IBuyEnergyModel)_uiManager.showWindow(typeof(TBuyEnergy)).model;
					buyEnWin.closeWin = true;
					return;
				}
			}


			// Runs before closeWindow so that whoever handles the PLAY Result reads an updated
			// TKitchen.startWithGoals.
			checkTutorialAndGoals();

			_startKitchenData.map.playerZone.isInit = false;

			_uiManager.closeWindow(this, new Result(Result.PLAY, null, boosters, premium));
		}
		
		/// <summary>
		/// Starts from true. For the listed location codes, the flag stays true only if
		/// tutorialState has the matching key and its value is not an array. Further checks follow
		/// for timed levels, special items and packs 203 and 205, and each can only turn it false.
		/// Users below level 8 always get false.
		/// </summary>
		private void checkTutorialAndGoals()
		{
			var startWithGoals = true;
				
			var location = _startKitchenData.location;

			switch(location.location.code)
			{
				// first recipe
				case 8:
				{
					// For example, at code 8 the flag becomes false if tutorialState lacks "w1" or
					// holds an array under "w1"; any other value keeps it true.
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "w1") 
						&& !Game.instance.user.tutorialState["w1"].IsArray;
				}
				break;


				// first selected with goals 
				case 9:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "202") 
						&& !Game.instance.user.tutorialState["202"].IsArray;
				}
				break;

				// second selected with goals 
				case 10:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "200")
						&& !Game.instance.user.tutorialState["200"].IsArray;
				}
				break;

				// third selected with goals 
				case 26:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "c7")
						&& !Game.instance.user.tutorialState["c7"].IsArray;
				}
				break;

				// first locked with goals 
				case 48:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "lc")
						&& !Game.instance.user.tutorialState["lc"].IsArray;
				}
				break;

				// second locked with goals //+ high toper item
				case 76:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "c8")
						&& !Game.instance.user.tutorialState["c8"].IsArray;
				}
				break;

				// first timed with goals
				case 102:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "ed")
						&& !Game.instance.user.tutorialState["ed"].IsArray;
				}
				break;

				// second timed with goals
				case 131:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "c4")
						&& !Game.instance.user.tutorialState["c4"].IsArray;
				}
				break;

				// first energy
				case 215:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "s")
						&& !Game.instance.user.tutorialState["s"].IsArray;
				}
				break;


				// busterys locked tutorial for trash can tools
				case 301:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "bb")
						&& !Game.instance.user.tutorialState["bb"].IsArray;
				}
				break;

				// busters timed tutorial for Magic Clock tool
				case 303:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "tm")
						&& !Game.instance.user.tutorialState["tm"].IsArray;
				}
				break;
				
				case 508:
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "ld")
						&& !Game.instance.user.tutorialState["ld"].IsArray;
				}
				break;



			}


			// The later checks run only while the flag is still true, so the first key found
			// missing decides the result.
			if(startWithGoals)
			{

				// busters timed tutorial for busters usage
				if(XmlDataAdapter.attrAsInt(location.location.xml, "time") > 0)
				{
					startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "tl") 
						&& !Game.instance.user.tutorialState["tl"].IsArray;
				}


				if(startWithGoals)
				{
					var special = location.location.xml["special"];
					if (special != null) 
					{
						var ids = special.ChildNodes;
						foreach (XmlNode id in ids)
						{
							// Special ids 10050 and 10020 require their tutorial keys only when
							// the user owns at least one of that item.
							if (startWithGoals && XmlDataAdapter.attrAsInt(id, "id") == 10050 && Game.instance.user.items.find(10050).count > 0 )
							{
								startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "cm") 
									&& !Game.instance.user.tutorialState["cm"].IsArray;
							}

							if (startWithGoals && XmlDataAdapter.attrAsInt(id, "id") == 10020 && Game.instance.user.items.find(10020).count > 0 )
							{
								startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "hp") 
									&& !Game.instance.user.tutorialState["hp"].IsArray;
							}
						}
					}



					//tutorial for open Xmas pack
					if(startWithGoals && Game.instance.user.maxOpenLevelId + 1 >= XmlDataAdapter.attrAsInt(Game.instance.user.items.find(203).xml, "level")
						&& Game.instance.user.items.find(203).count > 0)
					{
						// Applies when the user owns item 203 and maxOpenLevelId + 1 reaches its
						// level attribute; for example, with maxOpenLevelId 9 and level 10, 10 >=
						// 10 triggers the check.
						startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "30203") 
							&& !Game.instance.user.tutorialState["30203"].IsArray;
					}

					//tutorial for open Valentine pack
					if(startWithGoals && Game.instance.user.maxOpenLevelId + 1 >= XmlDataAdapter.attrAsInt(Game.instance.user.items.find(205).xml, "level")
						&& Game.instance.user.items.find(205).count > 0)
					{
						startWithGoals = JsonDataAdapter.hasOwnProperty(Game.instance.user.tutorialState, "30205") 
							&& !Game.instance.user.tutorialState["30205"].IsArray;
					}
				}
			}

			// Runs last, so users below level 8 get false whatever the tutorial keys say.
			if(startWithGoals && Game.instance.user.level < 8)
			{
				startWithGoals = false;
			}

			// The result goes into static shared state instead of being returned, and the kitchen
			// reads it after the window closes.
			kitchenLib.TKitchen.startWithGoals = startWithGoals;
		}

		public void shop()
		{
			_uiManager.closeWindow(this, new Result(Result.SHOP));
		}

		public void invite()
		{
			// The invite outcome is ignored, and the window stays open.
			_socManager.inviteFriend( (b) => {});
		}

		public void tryRecipe(XmlNode model)
		{
			_uiManager.closeWindow(this, new Result(Result.TRY_RECIPE, model));
		}

		public void buyPremiumFood(XmlNode model)
		{
			_uiManager.closeWindow(this, new Result(Result.BUY_PREMIUM, model));
		}

		public void challengeFriend(string uid)
		{
			challengeUid = uid;
			_uiManager.closeWindow(this, new Result(Result.CHALLANGE));
		}
		
		
		public void close()
		{
			_uiManager.closeWindow(this, new Result(Result.CANCEL));
		}

		public void destroy()
		{

		}

		/// <summary>
		/// Reads the "bonus" node numbered stars + 1, so stars 0 reads "bonus1"; that node must
		/// exist, or node.HasChildNodes throws.
		/// </summary>
		public List<RewardData> getRewards(int stars)
		{
			var list = new List<RewardData>();

			var node = startKitchenData.location.location.xml["bonus" + (stars + 1)];

			if (node.HasChildNodes)
			{
				foreach (System.Xml.XmlElement item in node.ChildNodes)
				{
					// Technic items the user already holds are skipped. When find returns null the
					// entry is still added, with a null rewardItem.
					var mitem = app.Game.instance.user.items.find(XmlDataAdapter.attrAsInt(item, "id"));
					if(mitem != null && mitem.isTechnic && mitem.count > 0)
						continue;
					
					RewardData data = new RewardData();
					data.type = RewardData.RewardType.Item;
					// A missing count attribute means one of the item.
					data.amount = XmlDataAdapter.hasOwnProperty(item, "count") ? XmlDataAdapter.attrAsInt(item, "count") : 1;
					data.rewardItem = mitem;
					list.Add(data);
				}
			}

			// Energy, money, gold and keys are added after the items, in that order, each only
			// when its attribute is above 0.
			if(XmlDataAdapter.attrAsInt(node, "energy") > 0)
			{
				int val = XmlDataAdapter.attrAsInt(node, "energy");
				RewardData data = new RewardData();
				data.type = RewardData.RewardType.Energy;
				data.amount = val;
				list.Add(data);
			}

			if (XmlDataAdapter.attrAsInt(node, "money") > 0)
			{
				int val = XmlDataAdapter.attrAsInt(node, "money");
				RewardData data = new RewardData();
				data.type = RewardData.RewardType.Money;
				data.amount = val;
				list.Add(data);
			}

			if (XmlDataAdapter.attrAsInt(node, "gold") > 0)
			{
				int val = XmlDataAdapter.attrAsInt(node, "gold");
				RewardData data = new RewardData();
				data.type = RewardData.RewardType.Gold;
				data.amount = val;
				list.Add(data);
			}

			if (XmlDataAdapter.attrAsInt(node, "keys") > 0)
			{
				int val = XmlDataAdapter.attrAsInt(node, "keys");
				RewardData data = new RewardData();
				data.type = RewardData.RewardType.Keys;
				data.amount = val;
				list.Add(data);
			}

			return list;
		}


		/// <summary>
		/// Passed to closeWindow as the window's outcome; type selects which of the other fields
		/// the caller uses.
		/// </summary>
		public class Result
		{
			public const string CANCEL 	 	= "RESULT_CANCEL";
			public const string PLAY		= "RESULT_PLAY";
			public const string TRY_RECIPE 	= "RESULT_TRY_RECIPE";
			public const string BUY_PREMIUM = "RESULT_BUY_PREMIUM";
			public const string CHALLANGE 	= "RESULT_CHALLANGE";
			public const string SHOP 		= "RESULT_SHOP";
			public const string INVITE 		= "RESULT_INVITE";

			public readonly string type;
			public readonly XmlNode item;
			public readonly XmlNode[] premium;
			public readonly XmlNode[] boosters;

			public Result(string type, XmlNode item = null, XmlNode[] boosters = null, XmlNode[] premium = null)
			{
				this.type 	 = type;
				this.item 	 = item;
				this.premium = premium;
				// boosters is replaced by an empty array when null, while premium and item may
				// stay null.
				this.boosters = boosters != null ? boosters : new XmlNode[]{};
			}
		}
	}
}
