/*
 * Runs one restaurant guest from arrival to departure and, through static members, coordinates all
 * seated guests. showGuestsList creates guests from location XML, and init gives each a free seat
 * in the static placesMask. One timer per guest drives the sequence show, showRecepies and
 * repeated showHPTime; each handler clears the timer's callbacks before it adds the next one.
 * Serving goes through getRecepies and serveGuest: if dishes remain, the guest recovers hearts,
 * and on the last dish tips are paid and a reward is built. Unserved guests lose a heart per
 * timeout, unless in loved mode, until hideGuest removes them. free releases the seat and calls
 * showGuestsList again so a new guest can take it, while static flags such as gloomMode, _pause
 * and showUnknownRecipe are shared by every guest.
 */
namespace kitchenLib
{
	/// <summary>  TGuest class
	/// 
	/// </summary>
#pragma warning disable 109
	public class TGuest : itemsLib.TInteractiveObject
	{
		private readonly Zenject.DiContainer _container;
		private readonly app.ILibrary _library;
		private readonly Engine.Time.ITimersManager _timersManager;
		private readonly utils.TSounds _tSounds;
		private readonly Engine.ILog _log;
		private readonly Engine.IUIManager _uiManager;
		private readonly Engine.IRandom _random;
		private readonly utils.mwUtils _mwutils;
		private readonly Engine.ICoroutineHost _coroutineHost;
		private readonly IGuestCustomizer _guestCustomizer;
		private readonly tutorialLib.Tutorial _tutorial;

		/// <summary>
		/// Resolves every service once at construction; the container itself is kept because items,
		/// rewards, chests and further guests are resolved from it later.
		/// </summary>
		public TGuest(Zenject.DiContainer container)
		{
			_container = container;
			_log = _container.Resolve<Engine.ILog>();
			_tSounds = _container.Resolve<utils.TSounds>();
			_library = _container.Resolve<app.ILibrary>();
			_timersManager = _container.Resolve<Engine.Time.ITimersManager>();
			_uiManager = _container.Resolve<Engine.IUIManager>();
			_random = _container.Resolve<Engine.IRandom>();
			_mwutils = _container.Resolve<utils.mwUtils>();
			_coroutineHost = _container.Resolve<Engine.ICoroutineHost>();
			_guestCustomizer = _container.Resolve<IGuestCustomizer>();
			_tutorial = _container.Resolve<tutorialLib.Tutorial>();
		}

		private Kitchen.MainGameView _kitchenView;

		/// <summary>
		/// MAX_HP is both the number of hearts and the highest animation frame; hearts shown are
		/// MAX_HP - hpTime, so hpTime 2 shows 3 hearts.
		/// </summary>
		public const int MAX_HP = 5;
		/// <summary>
		/// Frame played by hideMan before the fade-out when every needed dish was served.
		/// </summary>
		public const int HAPPY_GUEST = 6;
		public const int TUXEDO_TIPS_MULTIPLIER = 5;
		public const int JAPANESE_TIPS_MULTIPLIER = 10;
		public const int CHIEF_TIPS_MULTIPLIER = 3;
		public const int UNKNOWN_TIPS_MULTIPLIER = 5;
		public const float LOVE_AND_SPECIAL_MULTIPLIER = 1.5f;

		/// <summary>
		/// Invoked by showGuestsList when guestsNow is empty after a spawn pass.
		/// </summary>
		public static System.Action onComplete = null;
		/// <summary>
		/// Every guest that ran init is added here and removed in free, including guests that found
		/// no seat.
		/// </summary>
		public static System.Collections.Generic.List<TGuest> guestsNow = new System.Collections.Generic.List<TGuest>();
		/// <summary>
		/// Starting value for hpTime when a guest's order appears; when above zero, show also skips
		/// the "time" wait before the order.
		/// </summary>
		public static int newGuestHP = 0;
		/// <summary>
		/// Seat table indexed by place number, created lazily with JAPANESE_TIPS_MULTIPLIER (10)
		/// slots; the seat search starts at 1, so index 0 is never assigned.
		/// </summary>
		public static TGuest[] placesMask = null;
		public rewardLib.TReward reward = null;
		public rewardLib.TRewardChest rewardChest = null;
		public static System.Collections.Generic.List<rewardLib.TRewardChest> rewardChests = new System.Collections.Generic.List<rewardLib.TRewardChest>();
		/// <summary>
		/// Seat coordinates, cloned from game XML on the first init and reused by every later
		/// guest; clearPlacesMask leaves it untouched.
		/// </summary>
		public static System.Xml.XmlNode mansXML;
		/// <summary>
		/// Static, so pausing any guest freezes the tweens in simpleTween for all guests.
		/// </summary>
		private static bool _pause = false;
		private UnityEngine.Coroutine tween = null;
		/// <summary>
		/// -1 until the order is shown, 0 after showRecepies, 1 after showNeedResipies.
		/// </summary>
		private int _recipeButtonState = -1;
		private UnityEngine.Sprite itemRecepies = null;
		/// <summary>
		/// Hearts already lost: 0 means full, and values above MAX_HP make the guest leave.
		/// </summary>
		private int hpTime = 0;
		private System.Xml.XmlNode _xml = null;
		private System.Collections.Generic.List<System.Xml.XmlNode> _xmlClientSound = null;
		private System.Collections.Generic.List<System.Xml.XmlNode> itemXML = new System.Collections.Generic.List<System.Xml.XmlNode>();
		private Engine.Time.Timer timer = null;
		private Engine.Time.Timer unknownRecipeTimer = null;
		/// <summary>
		/// Dish ids still wanted, with repeats for "multiple"; serveGuest removes one entry per
		/// served dish, and hideMan treats an empty list as a satisfied guest.
		/// </summary>
		private System.Collections.Generic.List<int> neededDishId = new System.Collections.Generic.List<int>();
		private System.Collections.Generic.List<itemsLib.TItem> _items = new System.Collections.Generic.List<itemsLib.TItem>();
		private ClientProgress needResipies = null;
		private int place = 0;
		private UnityEngine.Transform _clientContainer = null;
		private GuestView _clientClip = null;
		private bool _lovedMode = false;
		private SpecialGuestInfo _specialGuest;
		/// <summary>
		/// Last state passed to showRecipePanel (0 waiting, 1 ordering, 2 leaving); checks for &gt;
		/// 0 mean the order is already on screen.
		/// </summary>
		private int recipeState = -1;
		/// <summary>
		/// Gold from dishes served before the last one, added to the tip base in serveGuest.
		/// </summary>
		private int _payment = 0;
		/// <summary>
		/// Arrival counter shared by all guests; each guest copies it into _id, a 1-based number
		/// compared against TKitchen unknownAt and monsterAt.
		/// </summary>
		private static int _count = 0;
		private int _id = 0;
		public static bool withoutOldJapanese = false;
		public static bool gloomMode = false;
		public static bool showUnknownRecipe = false;
		/// <summary>
		/// Seconds taken off guestOneHeartTimeout while gloomMode is on.
		/// </summary>
		private const float GLOOM_MODE_DECREMENT = 4;
		private const float PATIENT_GUESTS_MULTIPLIER = 1.25f;
		/// <summary>
		/// Seconds per lost heart; guestOneHeartTimeoutFast replaces it while gloomMode is on.
		/// </summary>
		private float guestOneHeartTimeout = 0f;
		private float guestOneHeartTimeoutFast = 0f;

		public GuestView View => _clientClip;

		public override UnityEngine.Transform movieClip => _clientContainer;

		/// <summary>
		/// Initialisation of TGuest module
		/// </summary>
		/// <param name="xml">guest XML node</param>
		/// <param name="onPress">a method that will be called when a mouse click on the guest</param>
		public void init(Kitchen.MainGameView kitchenView, System.Xml.XmlNode xml, System.Action<object> onPress = null, System.Collections.Generic.List<System.Xml.XmlNode> xmlSound = null)
		{
			// The kitchen view is kept for guestsLayer and for item access in autoServe.
			_kitchenView = kitchenView;
			// _id is assigned before checkSpecialGuestAtThisId, which matches it against the
			// special guest lists.
			_count++;
			_id = _count;
			
			this._xml = xml;
			this._xmlClientSound = xmlSound;
			this._onPress = onPress;
			this._lovedMode = TKitchen.instance.lovedYou;

			if (mansXML == null)
			{
				// Locations whose mans count is above 4 use the mans_5 seat layout; the choice is
				// made once, when mansXML is still null.
				mansXML = (utils.XmlDataAdapter.attrAsInt(TKitchen.instance.locXML["mans"], "count") > 4) ? app.Game.instance.gameXML["mans_5"].Clone() : app.Game.instance.gameXML["mans"].Clone();
			}
			if (placesMask == null)
			{
				placesMask = new TGuest[JAPANESE_TIPS_MULTIPLIER];
			}

			// Monsters always use Client4. Unknown and normal guests use their own pic view if the
			// library has it, else a random Client0 to Client3. Timeouts for special guests are
			// read as integers.
			_specialGuest = checkSpecialGuestAtThisId();
			if (_specialGuest.isMonster)
			{
				_clientClip = _library.createMovieClip("Client4").GetComponent<GuestView>();
				guestOneHeartTimeout = utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "timeout");
			}
			else if (_specialGuest.isUnknown)
			{
				_clientClip = _library.isPathAvailable("Client" + utils.XmlDataAdapter.attrAsString(_specialGuest.guestXML, "pic"))
					? _library.createMovieClip("Client" + utils.XmlDataAdapter.attrAsString(_specialGuest.guestXML, "pic")).GetComponent<GuestView>()
					: getRandomClientView(0, 4);
				guestOneHeartTimeout = utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "timeout");
			}
			else
			{
				_clientClip = _library.isPathAvailable("Client" + utils.XmlDataAdapter.attrAsString(_xml, "pic"))
					? _library.createMovieClip("Client" + utils.XmlDataAdapter.attrAsString(_xml, "pic")).GetComponent<GuestView>()
					: getRandomClientView(0, 4);
				guestOneHeartTimeout = utils.XmlDataAdapter.attrAsFloat(_xml, "timeout");
			}
			
			_log.logFormat("clientCreated: name={0}, id={1}", _clientClip.gameObject.name, _id);

			gotoAnimation(MAX_HP);

			UnityEngine.GameObject container = new UnityEngine.GameObject("client");
			_clientContainer = container.transform;

			_clientClip.transform.localPosition = UnityEngine.Vector3.zero;
			// Keeps the prefab's own scale and multiplies it by the device ratio, e.g. 0.8 with
			// ratio 1.25 gives 1.0.
			var fakeSize = _clientClip.transform.localScale.x;
			utils.UnityAdapter.addChild(_clientContainer, _clientClip.transform);
			_clientClip.transform.localScale = UnityEngine.Vector3.one * fakeSize * utils.ReScaler.GetSpecialDimensionRatio();

			// Base initialisation binds the container and click handler before the view is
			// connected to this guest.
			init(_clientContainer, onPress);
			_clientClip.connect(this);
			_checkShift = new UnityEngine.Vector2(0, -10);
			// -1 means no seat; free checks this before clearing a slot.
			place = -1;

			// Takes the lowest free seat whose placeNX attribute exists, e.g. with seats 1 and 2
			// taken and place3X defined, the guest gets seat 3.
			for (int i = 1; i < JAPANESE_TIPS_MULTIPLIER; i++)
			{
				if (mansXML != null && (utils.XmlDataAdapter.hasOwnProperty(mansXML, "place" + i + "X") && placesMask[i] == null))
				{
					place = i;
					placesMask[place] = this;
					break;
				}
			}
			// A guest without a seat is never added to guestsLayer, so showGuestsList does not
			// count it.
			if (place > 0)
			{
				if (TKitchen.instance != null)
				{
					utils.UnityAdapter.addChild(_kitchenView.guestsLayer, movieClip);
				}
				position = new UnityEngine.Vector2(utils.XmlDataAdapter.attrAsFloat(mansXML, "place" + place + "X"),
														utils.FlashCoordinatesAdapter.yToUnity(utils.XmlDataAdapter.attrAsFloat(mansXML, "place" + place + "Y")));
			}

			#region Magical active order
			// Every seated guest is re-parented and given a fixed sibling order (seats 5, 3, 1, 2,
			// 4 as indexes 0 to 4), so layering does not depend on arrival order.
			if (placesMask[5] != null && placesMask[5].movieClip != null)
			{
				utils.UnityAdapter.addChild(_kitchenView.guestsLayer, placesMask[5].movieClip);
				placesMask[5].movieClip.SetSiblingIndex(0);
			}

			if (placesMask[3] != null && placesMask[3].movieClip != null)
			{
				utils.UnityAdapter.addChild(_kitchenView.guestsLayer, placesMask[3].movieClip);
				placesMask[3].movieClip.SetSiblingIndex(1);
			}

			if (placesMask[1] != null && placesMask[1].movieClip != null)
			{
				utils.UnityAdapter.addChild(_kitchenView.guestsLayer, placesMask[1].movieClip);
				placesMask[1].movieClip.SetSiblingIndex(2);
			}

			if (placesMask[2] != null && placesMask[2].movieClip != null)
			{
				utils.UnityAdapter.addChild(_kitchenView.guestsLayer, placesMask[2].movieClip);
				placesMask[2].movieClip.SetSiblingIndex(3);
			}

			if (placesMask[4] != null && placesMask[4].movieClip != null)
			{
				utils.UnityAdapter.addChild(_kitchenView.guestsLayer, placesMask[4].movieClip);
				placesMask[4].movieClip.SetSiblingIndex(4);
			}
			#endregion

			// The order panel is built hidden, and clicking it opens the recipe for the first
			// needed dish.
			needResipies = _library.createMovieClip("PicGuestNeed").GetComponent<ClientProgress>();
			needResipies.onClick += delegate { showNeedResipies(); };

			utils.UnityAdapter.visible(needResipies.lovedMode, false);


			var fs = needResipies.transform.localScale.x;
			// The panel starts in state 0 with the loved badge hidden; showRecepies later switches
			// it to state 1.
			showRecipePanel(0);

			utils.UnityAdapter.addChild(_clientContainer, needResipies.transform);
			needResipies.transform.localScale = new UnityEngine.Vector3(1, 0.95f, 1) * fs * utils.ReScaler.GetSpecialDimensionRatio();

			needResipies.transform.position = this._clientClip.getRecipePoint();

			// Patient mode stretches each heart, e.g. an 8 second timeout becomes 10 seconds, and
			// switches to the booster heart graphic.
			if (TKitchen.instance.patientGuestsMode)
			{
				guestOneHeartTimeout *= PATIENT_GUESTS_MULTIPLIER;
				needResipies.hpClip = needResipies.boosterHearts;
			}
			else
			{
				needResipies.hpClip = needResipies.usualHearts;
			}
			// The fast timeout equals the normal one until joiningIntoGloomMode shortens it.
			guestOneHeartTimeoutFast = guestOneHeartTimeout;

			utils.UnityAdapter.visible(needResipies.hpClip, false);
			needResipies.hp_mc_gotoAndStop(MAX_HP);

			// The first guest (_id 1) appears after 1 second; others wait "starttime" seconds,
			// e.g. 2.5 gives 2500 ms.
			int delay = (int)(1000 * ((_id == 1) ? 1.0f : utils.XmlDataAdapter.attrAsFloat(_xml, "starttime")));
			timer = _timersManager.createTimer(delay);
			timer.onTimer += show;
			// While paused, the timer is created but not started; pause(false) starts it later
			// because isStarted is still false.
			if (!_pause)
			{
				timer.start();
			}

			// The guest stays invisible, inactive and unclickable until show fades it in.
			enabledClient = false;
			utils.UnityAdapter.visible(needResipies.gameObject, false);
			_clientClip.gameObject.SetActive(false);
			_clientClip.setAlpha(0);

			guestsNow.Add(this);

			// Special guests want only the dish from their own XML. Normal guests want "id", an
			// optional "add" dish, and extra copies of id for "multiple". For example, multiple=3
			// with add=7 gives [id, 7, id, id].
			if (_specialGuest.isMonster)
			{
				neededDishId.Add(utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "id"));
			}
			else if (_specialGuest.isUnknown)
			{
				neededDishId.Add(utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "id"));
			}
			else
			{
				int id = utils.XmlDataAdapter.attrAsInt(_xml, "id");
				neededDishId.Add(id);

				int addId = utils.XmlDataAdapter.attrAsInt(_xml, "add");
				if (addId > 0)
				{
					neededDishId.Add(addId);
				}

				int multiple = utils.XmlDataAdapter.attrAsInt(_xml, "multiple");
				if (multiple > 0)
				{
					for (int i = 1; i < multiple; i++)
					{
						neededDishId.Add(id);
					}
				}
			}
		}

		/// <summary>
		/// The integer overload of Random.Range excludes max, so (0, 4) picks Client0 to Client3.
		/// </summary>
		private GuestView getRandomClientView(int min, int max)
		{
			return _library.createMovieClip("Client" + UnityEngine.Random.Range(min, max)).GetComponent<GuestView>();
		}

		/// <summary>
		/// The checkmark is created once, on first selection, and then only toggled.
		/// </summary>
		protected override void OnSelect(bool selected)
		{
			if (movieClip == null) return;

			if (_checkMark == null)
			{
				_checkMark = _library.createMovieClip("checkmark");
				utils.UnityAdapter.addChild(movieClip, _checkMark, true);
			}

			_checkMark.gameObject.SetActive(selected);
		}

		/// <summary>
		/// Empties every seat but keeps the array, so later guests reuse its length.
		/// </summary>
		public static void clearPlacesMask()
		{
			int len = (placesMask != null) ? placesMask.Length : 0;
			for (int i = 0; i < len; i++)
			{
				placesMask[i] = null;
			}
		}

		/// <summary>
		/// Stops the running tween and both timers before anything is destroyed, so no callback
		/// touches the destroyed view.
		/// </summary>
		public override void free(object e = null)
		{
			if (tween != null)
			{
				_coroutineHost.StopCoroutine(tween);
				tween = null;
			}

			if (timer != null)
			{
				timer.stop();
			}
			if (unknownRecipeTimer != null)
			{
				unknownRecipeTimer.stop();
			}

			guestsNow.Remove(this);
			// The seat is cleared before showGuestsList runs, so the refill can place a new guest
			// there.
			if (place != -1) placesMask[place] = null;
			if (TKitchen.instance != null && TKitchen.instance.myPers != null && !TKitchen.instance.trainingRecipe)
			{
				System.Xml.XmlElement mansXML = TKitchen.instance.locXML["mans"];
				// When the location's first man entry has pic 13, withoutOldJapanese is set, and
				// showGuestsList then uses the next child whenever it reaches index 0.
				if (utils.XmlDataAdapter.attrAsInt(utils.XmlDataAdapter.getChildrenOfType(mansXML, "man")[0], "pic") == 13)
				{
					withoutOldJapanese = true;
				}

				showGuestsList(_kitchenView, TKitchen.instance.locXML["mans"], _onPress, false, "TGuest.free", _container);
			}
			
			// The reward's completion callback calls free(true), so the reward is not freed from
			// inside its own callback; other callers free it here.
			var rewardFlag = e is bool && (bool)e;
			if (!rewardFlag && this.reward != null)
			{
				this.reward.free();
			}
			_onPress = null;
			_log.logFormat("clientRemoved: name={0}, id={1}", _clientClip.gameObject.name, _id);
			// Destroying the container also removes the guest view and order panel, which are its
			// children.
			UnityEngine.Object.Destroy(_clientContainer.gameObject);

			base.free(null);
		}

		public GuestView clientClip => _clientClip;

		/// <summary>
		/// Unknown guests return early, so their button state stays unchanged. Otherwise
		/// currentFood becomes a clone of the prod node for the first remaining dish, and the
		/// recipe panel opens.
		/// </summary>
		public void showNeedResipies()
		{
			if (_specialGuest.isUnknown)
			{
				return;
			}
			if (neededDishId != null && neededDishId.Count > 0)
			{
				TKitchen.instance.currentFood = utils.XmlDataAdapter.findChild(app.Game.instance.gameXML["items"],
					x => x.Name == "prod" && utils.XmlDataAdapter.attrAsInt(x, "id") == neededDishId[0])
					.Clone();

				TKitchen.instance.clip.recipePanel.show();
			}

			_recipeButtonState = 1;
			clicked();
		}

		/// <summary>
		/// The paused flag is static, so this also freezes other guests' tweens; the timer itself
		/// is per guest.
		/// </summary>
		public void pause(bool paused)
		{
			_pause = paused;

			startAndStopAnimation(!paused);

			if (paused)
			{
				// When a tween is running while the tutorial is visible, the timer keeps going so
				// the tween's completion can rearm it.
				if (tween != null && _tutorial.Visible)
				{
					// только после отработки функции
				}
				else
				{
					if (timer != null)
					{
						timer.pause();
					}
				}
			}
			else
			{
				if (timer != null)
				{
					// A paused timer resumes; a timer never started, e.g. created during pause in
					// init, starts now.
					if (timer.isPaused)
					{
						timer.resume();
					}
					else if (!timer.isStarted)
					{
						timer.start();
					}
				}
			}
		}

		public int recipeButtonState => _recipeButtonState;

		/// <summary>
		/// The argument is not read: every handler on the timer is cleared, so a caller must add
		/// its next handler after this call.
		/// </summary>
		private void stop(Engine.Time.Timer.OnTimerEvent timerHandler)
		{
			if (timer != null)
			{
				timer.onTimer = null;
				timer.stop();
			}
		}

		/// <summary>
		/// The guest appears only while a time counter window exists and is unfinished, in a
		/// location whose "time" is 0, or during recipe training; otherwise it leaves at once as
		/// lost.
		/// </summary>
		public void show(Engine.Time.TimerEvent timerEvent)
		{
			stop(show);

			if ((TTimeCounter.win != null && !TTimeCounter.win.finished)
				|| utils.XmlDataAdapter.attrAsInt(TKitchen.instance.loc.location.xml, "time") == 0
				|| TKitchen.instance.trainingRecipe)
			{
				// A guest with pic 17 turns on gloomMode as it appears; checkGloomMode ignores all
				// other guests.
				checkGloomMode(true, this);

				tween = _coroutineHost.StartCoroutine(
					simpleTween(0.0f, 1.0f, 0.5f, delegate (float progress)
					{
						_clientClip.setAlpha(progress);
						if (!_clientClip.gameObject.activeSelf)
						{
							_clientClip.gameObject.SetActive(true);
						}
					}, delegate
					{
						_clientClip.setAlpha(1.0f);
						utils.UnityAdapter.visible(needResipies.gameObject, true);
						tween = null;
						enabledClient = true;

						// After the 0.5 s fade-in, the guest waits "time" seconds before ordering,
						// or 0 s when newGuestHP is above zero.
						int startDelay = (int)(1000 * ((newGuestHP > 0) ? 0 : utils.XmlDataAdapter.attrAsFloat(_xml, "time")));
						timer.setDelay(startDelay);
						timer.onTimer += showRecepies;
						timer.start();
					})
				);

				checkGuestsSound("soundApp");
			}
			else
			{
				hideGuest(null);
			}
		}

		/// <summary>
		/// Shows the order on the panel, sets currentFood, and starts the heart countdown from
		/// newGuestHP.
		/// </summary>
		public void showRecepies(Engine.Time.TimerEvent evt = Engine.Time.TimerEvent.TIMER)
		{
			if (TKitchen.instance == null)
			{
				return;
			}

			stop(showRecepies);

			if (gloomMode)
			{
				joiningIntoGloomMode(this);
			}

			// Loved mode is read again here because the kitchen flag may have changed since init.
			_lovedMode = TKitchen.instance.lovedYou; // это нужно
			showRecipePanel(1);
			utils.UnityAdapter.visible(needResipies.hpClip, true);

			if (utils.XmlDataAdapter.attrAsInt(_xml, "add") > 0 && !_specialGuest.isMonster && !_specialGuest.isUnknown)
			{
				needResipies.plus_text = "+";
			}

			if (utils.XmlDataAdapter.attrAsInt(_xml, "multiple") > 0 && !_specialGuest.isMonster && !_specialGuest.isUnknown)
			{
				needResipies.multiple_text = "x" + utils.XmlDataAdapter.attrAsString(_xml, "multiple");
			}

			System.Collections.Generic.List<System.Xml.XmlNode> items = app.Game.instance.gameXML.getItemsOfType("prod", true);
			for (int i = 0; i < neededDishId.Count; i++)
			{
				// Each needed dish is looked up among prod items; unknown guests stop after the
				// first dish, and single-slot orders stop after the first icon.
				System.Xml.XmlNode item = items.Find(x => utils.XmlDataAdapter.attrAsInt(x, "id") == neededDishId[i]).Clone();
				itemXML.Add(item);

				if (_specialGuest.isUnknown)
				{
					// showUnknownRecipe is static, so only the first showFirst unknown guest
					// reveals its real dish, for 1 second, before changeToUnknownRecipe swaps in
					// the unknown icon.
					if (_specialGuest.unknownShowFirst && !TGuest.showUnknownRecipe)
					{
						itemRecepies = uiLib.ItemIcon.getIcon(_library.createObject<UnityEngine.Sprite>(utils.XmlDataAdapter.attrAsString(item, "pic")));
						TGuest.showUnknownRecipe = true;

						unknownRecipeTimer = _timersManager.createTimer(1000);
						unknownRecipeTimer.onTimer += changeToUnknownRecipe;
						unknownRecipeTimer.start();
					}
					else
					{
						itemRecepies = uiLib.ItemIcon.getIcon(_library.createObject<UnityEngine.Sprite>("unknown"));
					}

					needResipies.setItemImage(itemRecepies);
					break;
				}
				else
				{
					// Orders with an "add" dish fill one icon slot per dish, indexed by position
					// in neededDishId.
					if (neededDishId.Count > 1 && utils.XmlDataAdapter.attrAsInt(_xml, "add") > 0)
					{
						itemRecepies = uiLib.ItemIcon.getIcon(_library.createObject<UnityEngine.Sprite>(utils.XmlDataAdapter.attrAsString(item, "pic")));
						needResipies.setItemImage(i, itemRecepies);
					}
					else
					{
						itemRecepies = uiLib.ItemIcon.getIcon(_library.createObject<UnityEngine.Sprite>(utils.XmlDataAdapter.attrAsString(item, "pic")));
						needResipies.setItemImage(itemRecepies);
						break;
					}
				}

				// Naming the sprite with the dish id is reached only on the slot-by-slot path,
				// because the other branches break first.
				itemRecepies.name = utils.XmlDataAdapter.attrAsString(item, "id");
			}
			if (!_specialGuest.isUnknown && neededDishId.Count > 0)
			{
				TKitchen.instance.currentFood = items.Find(x => utils.XmlDataAdapter.attrAsInt(x, "id") == neededDishId[0]).Clone();
				TKitchen.instance.clip.recipePanel.show();
			}

			// Starting at hpTime = newGuestHP means a guest can arrive with hearts already
			// missing; showHPTime then draws them and arms the first heart timer.
			hpTime = newGuestHP;
			showHPTime();
			_recipeButtonState = 0;
		}

		/// <summary>
		/// Restores full hearts and sets _lovedMode, which makes showHPTime return without
		/// rearming, so no more hearts are lost. It also ends any gloom through salvationWithBoost.
		/// </summary>
		public void loveYou()
		{
			_lovedMode = true;
			hpTime = 0;
			needResipies.hp_mc_gotoAndStop(MAX_HP);
			gotoAnimation(MAX_HP);
			// A guest already in the leaving state (panel state 2) is returned to the ordering
			// state.
			if (utils.UnityAdapter.isVisible(needResipies.state[2]) && _lovedMode)
			{
				showRecipePanel(1);
			}

			if (utils.UnityAdapter.isVisible(needResipies.state[1]))
			{
				utils.UnityAdapter.visible(needResipies.lovedMode, TKitchen.instance.lovedYou);
			}

			if (enabledClient)
			{
				// Only clickable, visible guests get the heart animation flying from the kitchen
				// heart to their panel.
				utils.TAddAnimation.addAnimations(_mwutils, "picHeart", TKitchen.instance.clip.heart_progress_mc_heart,
													needResipies.hpClip.transform, 5, TKitchen.instance.clip.UI);
			}

			salvationWithBoost();
		}

		/// <summary>
		/// True only once the fade-in has reached full alpha.
		/// </summary>
		public bool IsVisible => _clientClip != null && _clientClip.color.a == 1f;

		public bool activeClient => enabledClient;

		/// <summary>
		/// Exactly one of the three panel states is shown; the gloom overlay for that state appears
		/// only while gloomMode is on, and never on a guest whose own pic is 17.
		/// </summary>
		private void showRecipePanel(int state)
		{
			this.recipeState = state;
			for (int i = 0; i < 3; i++)
			{
				bool visibleFlag = (state == i);
				bool visibleFlagGlom = gloomMode && (state == i);
				if (utils.XmlDataAdapter.attrAsInt(_xml, "pic") == 17)
				{
					visibleFlagGlom = false;
				}
#pragma warning disable 252
				utils.UnityAdapter.visible(needResipies.state[i], visibleFlag);
				utils.UnityAdapter.visible(needResipies.color[i], visibleFlagGlom);
			}

			if (state == 1)
			{
				utils.UnityAdapter.visible(needResipies.lovedMode, TKitchen.instance.lovedYou);
			}
		}

		public int getRecipeState => recipeState;

		/// <summary>
		/// Each call shows the current hearts, then counts one more heart lost. From hpTime 0: it
		/// shows 5 hearts and hpTime becomes 1 (frame 5). At hpTime 5 the panel turns to state 2
		/// (frame 1). The next tick shows 0 hearts, hpTime becomes 6, and the guest leaves.
		/// </summary>
		private void showHPTime(Engine.Time.TimerEvent e = Engine.Time.TimerEvent.TIMER)
		{
			// While the tutorial is visible the timer is only rearmed with the normal timeout and
			// hpTime does not advance, so the guest cannot lose hearts.
			if (_tutorial.Visible)
			{
				int endDelay = (int)(1000 * guestOneHeartTimeout);
				if (timer != null && timer.isStarted)
				{
					timer.onTimer = null;
					timer.stop();
				}

				timer.setDelay(endDelay);
				timer.onTimer += showHPTime;
				timer.start();

				if (newGuestHP > 0)
				{
					needResipies.hp_mc_gotoAndStop(MAX_HP - hpTime);
					// The frame is one above the hearts left, capped at MAX_HP, e.g. hpTime 0
					// gives frame 5 rather than 6.
					this.gotoAnimation((MAX_HP - hpTime + 1 > MAX_HP) ? MAX_HP : MAX_HP - hpTime + 1);
				}

				return;
			}

			stop(showHPTime);

			// In loved mode the countdown stops here, because the timer was already cleared and is
			// not rearmed.
			if (_lovedMode)
			{
				return;
			}

			if (needResipies != null)
			{
				needResipies.hp_mc_gotoAndStop(MAX_HP - hpTime);
			}

			hpTime++;
			if (hpTime > MAX_HP)
			{
				hideGuest(null);
				checkMonster();
				TKitchen.progress.loserClients++;
			}
			else
			{
				_tSounds.PlaySound(sound.SoundConstants.STIRRING);

				if (hpTime > 4)
				{
					showRecipePanel(2);
				}

				gotoAnimation((MAX_HP - hpTime + 1));

				// While gloomMode is on, the shortened timeout from joiningIntoGloomMode is used.
				int endDelay = (int)(1000 * ((gloomMode) ? guestOneHeartTimeoutFast : guestOneHeartTimeout));
				timer.setDelay(endDelay);
				timer.onTimer += showHPTime;
				timer.start();
			}
		}

		/// <summary>
		/// When an unserved monster leaves, it takes the first other clickable, non-monster guest
		/// with it. It then clears its own isMonster flag, so later checks treat it as a normal
		/// guest.
		/// </summary>
		private void checkMonster()
		{
			if (!_specialGuest.isMonster)
			{
				return;
			}

			if (_id == TKitchen.instance.monsterAt[_specialGuest.monsterIndex])
			{
				for (int i = 0; i < guestsNow.Count; i++)
				{
					TGuest guest = guestsNow[i];

					if (guest != null && guest.activeClient && guest != this && !isMonster(guest._id))
					{
						guest.hideWithMonster();
						_specialGuest.isMonster = false;
						break;
					}
				}
				if (_specialGuest.isMonster)
				{
					_specialGuest.isMonster = false;
				}
			}
		}

		/// <summary>
		/// Jumps to a frame, then plays or stops the animation according to the global animation
		/// setting.
		/// </summary>
		private void gotoAnimation(int clipId, bool animationStart = true)
		{
			_clientClip.gotoAndStop(clipId);
			startAndStopAnimation(animationStart);
		}

		/// <summary>
		/// Disables clicks and updates kitchen counters, then fades the guest out in 0.5 s;
		/// tweenHandler runs after the fade.
		/// </summary>
		private void hideMan(System.Action tweenHandler = null)
		{
			enabledClient = false;

			// In locations whose "time" is 0, the men counter decreases and its animation plays
			// for a served guest when possibleToLose is 0, or for an unserved guest when it is
			// not.
			if (TKitchen.instance != null && utils.XmlDataAdapter.attrAsInt(TKitchen.instance.loc.location.xml, "time") == 0)
			{
				TKitchen.instance.mansCount--;
				if (TKitchen.instance.possibleToLose == 0 && neededDishId.Count <= 0)
				{
					TKitchen.instance.startMenCounterAnimation();
				}
				else if (TKitchen.instance.possibleToLose != 0 && neededDishId.Count > 0)
				{
					TKitchen.instance.startMenCounterAnimation();
				}
			}

			// When losses reach possibleToLose and the kitchen is not in stay mode, the
			// continuation window opens.
			if (TKitchen.instance != null && TKitchen.instance.possibleToLose != 0 && TKitchen.instance.visitorsLost == TKitchen.instance.possibleToLose && !TKitchen.instance.stay)
			{
				Engine.Window win = _uiManager.showWindow(typeof(Kitchen.TContinuationWindow));
				((Kitchen.ITContinuationModel)win.model).setData(false);
			}

			// A leaving pic-17 guest ends gloom; satisfied chooses which recovery dish the other
			// guests get in checkGloomMode.
			checkGloomMode(false, this, neededDishId.Count <= 0);
			stop(showHPTime);

			needResipies.gameObject.SetActive(false);
			// Unsatisfied guests fade at once; satisfied guests first play the HAPPY_GUEST frame
			// and fade in its completion callback.
			if (neededDishId.Count > 0)
			{
				tween = _coroutineHost.StartCoroutine(
					simpleTween(1.0f, 0.0f, 0.5f, delegate (float progress)
					{
						_clientClip.setAlpha(progress);
					}, delegate
					{
						if (_clientClip != null)
						{
							_clientClip.gameObject.SetActive(false);
						}
						if (tweenHandler != null)
						{
							tweenHandler();
						}
					})
				);
			}
			else
			{
				_clientClip.gotoAndStop(HAPPY_GUEST, delegate
				{
					tween = _coroutineHost.StartCoroutine(
						simpleTween(1.0f, 0.0f, 0.5f, delegate (float progress)
						{
							_clientClip.setAlpha(progress);
						}, delegate
						{
							if (_clientClip != null)
							{
								_clientClip.gameObject.SetActive(false);
							}
							if (tweenHandler != null)
							{
								tweenHandler();
							}
						})
					);
				});
			}
		}

		/// <summary>
		/// Backed by the view's mouseEnabled; the getter uses Unity's object truth test, so a
		/// destroyed view reads false.
		/// </summary>
		public bool enabledClient
		{
			get
			{
				return _clientClip ? _clientClip.mouseEnabled : false;
			}
			set
			{
				_clientClip.mouseEnabled = value;
			}
		}

		/// <summary>
		/// Fades the guest out and then calls free, which releases the seat and refills it.
		/// </summary>
		private void hide(object e = null)
		{
			enabledClient = false;

			hideMan(delegate
			{
				free();
			});
		}

		/// <summary>
		/// Counts a lost visitor, capped at possibleToLose, shows the leaving panel and frame 1,
		/// then removes the guest.
		/// </summary>
		private void hideGuest(object e = null)
		{
			enabledClient = false;
			if (TKitchen.instance != null && TKitchen.instance.visitorsLost < TKitchen.instance.possibleToLose)
			{
				TKitchen.instance.visitorsLost++;
			}

			itemRecepies = null;
			showRecipePanel(2);

			checkGuestsSound("soundBad");
			gotoAnimation(1);

			hide(null);
		}

		/// <summary>
		/// Monsters accept only their own dish; orders with an "add" dish accept any id still
		/// needed; other guests accept only their "id".
		/// </summary>
		private bool compareItemIds(int itemId)
		{
			if (_specialGuest.isMonster)
			{
				return itemId == utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "id");
			}
			else
			{
				if (utils.XmlDataAdapter.attrAsInt(_xml, "add") > 0)
				{
					return (neededDishId.IndexOf(itemId) != -1);
				}
				else if (itemId == utils.XmlDataAdapter.attrAsInt(_xml, "id"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true when the item was used. A recovery item restores hearts when normal serving
		/// is refused. An unknown guest given another dish is still served, unless it is an item
		/// with "ingame" 0 and no recipes, or a dish with "gold" 0.
		/// </summary>
		public bool getRecepies(itemsLib.TItem item)
		{
			if (!enabledClient || item == null || itemRecepies == null || !compareItemIds(item.itemId))
			{
				if (item != null && utils.XmlDataAdapter.attrAsInt(item.itemXML, "recovery") > 0)
				{
					heartsRecovery(item);
					return true;
				}

				if (item != null && !compareItemIds(item.itemId) && _specialGuest.isUnknown) // тут шеф
				{
					if (utils.XmlDataAdapter.attrAsInt(item.itemXML, "ingame") == 0)
					{
						if (item.itemXML["recipes"] == null || item.itemXML["recipes"].ChildNodes.Count == 0)
						{
							return false;
						}
					}
					if (item.itsDish() && utils.XmlDataAdapter.attrAsInt(item.itemXML, "gold") == 0)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}

			serveGuest(item);
			return true;
		}

		private void serveGuest(itemsLib.TItem item)
		{
			_tSounds.PlaySound(sound.SoundConstants.SERVE);
			_log.logFormat("clientServed: name={0}, id={1}", _clientClip.gameObject.name, _id);
			gotoAnimation(MAX_HP);

			// In recipe training, serving completes the training, removes the guest and opens the
			// completion window, whose result either exits the kitchen or restarts the recipe.
			if (TKitchen.instance.trainingRecipe)
			{
				TKitchen.trainingComplete.Add(TKitchen.instance.trainingRecipeId);
				hide();
				_uiManager.showWindow(typeof(Kitchen.TutorialCompleteWindow), -1, (sender, res) =>
				{
					Kitchen.TutorialCompleteModel.Result r = (Kitchen.TutorialCompleteModel.Result)res;
					switch (r.type)
					{
						case "RESULT_CANCEL":
							_kitchenView.kitchenFinished(new KitchenResult { type = "RESULT_EXIT" });
							break;
						case "RESULT_RETRY":
							Engine.WindowModelHelper.safeCall(app.Game.instance.OnChanged, "RETRY_RECIPE", null, null);
							TKitchen.instance.restartTrainingRecipe();
							break;
					}
				}).setData(item);
			}
			else
			{
				// The price is "ingame" when it is positive, else "gold".
				int gold = utils.XmlDataAdapter.attrAsInt(item.itemXML, "ingame") > 0 ? utils.XmlDataAdapter.attrAsInt(item.itemXML, "ingame") : utils.XmlDataAdapter.attrAsInt(item.itemXML, "gold");

				// Icons whose name matches the served id are dimmed to alpha 0.2, together with
				// the plus sign.
				if (needResipies.itemHasImage(0) && needResipies.getItemName(0) == utils.XmlDataAdapter.attrAsString(item.itemXML, "id"))
				{
					utils.UnityAdapter.setAlpha(needResipies.items[0], 0.2f);
					utils.UnityAdapter.setAlpha(needResipies.plus, 0.2f);
				}

				if (needResipies.itemHasImage(1) && needResipies.getItemName(1) == utils.XmlDataAdapter.attrAsString(item.itemXML, "id"))
				{
					utils.UnityAdapter.setAlpha(needResipies.items[1], 0.2f);
					utils.UnityAdapter.setAlpha(needResipies.plus, 0.2f);
				}

				// Removes a single matching entry, so a multiple order of x3 becomes x2.
				neededDishId.Remove(utils.XmlDataAdapter.attrAsInt(item.itemXML, "id"));
				_items.Add(item);

				if (utils.XmlDataAdapter.attrAsInt(_xml, "multiple") > 0)
				{
					needResipies.multiple_text = "x" + neededDishId.Count;
				}

				if (item.itemId == TKitchen.instance.essentialDishId)
				{
					TKitchen.instance.essentialDishCount++;
				}

				// While dishes remain, the price is held in _payment, hearts are recovered with
				// item 89's recovery amount, and the recipe for the next dish opens.
				if (neededDishId.Count > 0 && !_specialGuest.isUnknown)
				{
					_payment += gold;
					heartsRecovery(newTItem(89));
					showNeedResipies();
				}
				else
				{
					hideMan();

					// Hearts left are MAX_HP - hpTime, floored at 0. They are added to the kitchen
					// total, clamped at maxHpCount, and hpMax is called once the cap is reached.
					int emptyHearts = MAX_HP - hpTime;
					if (emptyHearts < 0)
					{
						emptyHearts = 0;
					}

					int currentHpCount = TKitchen.instance.hpCount;
					TKitchen.instance.hpCount += emptyHearts;
					if (TKitchen.instance.hpCount >= TKitchen.instance.maxHpCount)
					{
						TKitchen.instance.hpCount = TKitchen.instance.maxHpCount;
						if (currentHpCount <= TKitchen.instance.maxHpCount)
						{
							TKitchen.instance.hpMax(this);
						}
					}
					else if (utils.XmlDataAdapter.attrAsInt(_xml, "pic") == 16 && !_specialGuest.isUnknown && !_specialGuest.isMonster)
					{
						TKitchen.instance.hpMaxMagician(emptyHearts, this);
					}
					// Loved mode always pays tips as if all 5 hearts were left; special-tips
					// guests get one more heart, up to MAX_HP.
					emptyHearts = (TKitchen.instance.lovedYou) ? MAX_HP : emptyHearts;

					if (utils.XmlDataAdapter.attrAsInt(_xml, "specialTips") > 0 && !_specialGuest.isMonster
						|| _specialGuest.isUnknown && utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "specialTips") > 0)
					{
						// Special-tips guests get one bonus heart for tips, capped so the total
						// never goes past MAX_HP.
						if (emptyHearts < MAX_HP)
						{
							emptyHearts += 1;
						}
					}

					// Integer arithmetic runs before rounding: gold 20 plus _payment 30 with 4
					// hearts gives 50*4*5/100 = 10, and with specialTips 2 it becomes 20.
					int tips = UnityEngine.Mathf.RoundToInt((gold + _payment) * emptyHearts * 5 / 100);

					// Unknown guests multiply by their own specialTips and by
					// TUXEDO_TIPS_MULTIPLIER when served their own dish; normal guests use
					// specialTips, or a multiplier chosen by pic.
					if (_specialGuest.isUnknown)
					{
						if (utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "specialTips") > 0)
						{
							tips *= utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "specialTips");
						}

						if (item.itemId == utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "id"))
						{
							tips *= TUXEDO_TIPS_MULTIPLIER;
						}
					}
					else if (utils.XmlDataAdapter.attrAsInt(_xml, "specialTips") > 0 && !_specialGuest.isMonster)
					{
						tips *= utils.XmlDataAdapter.attrAsInt(_xml, "specialTips");
					}
					else
					{
						int guestPicId = utils.XmlDataAdapter.attrAsInt(_xml, "pic");
						if (guestPicId == 7) //венгерка
						{
							tips *= TUXEDO_TIPS_MULTIPLIER;
						}
						if (guestPicId == 13) //японец
						{
							tips *= JAPANESE_TIPS_MULTIPLIER;
						}
						if (guestPicId == 8) //специально для клиента-шефа
						{
							tips *= CHIEF_TIPS_MULTIPLIER;
						}
					}

					// With loved mode and special tips, each served item's XML "gold" is raised
					// 1.5 times and truncated, e.g. 25 becomes 37; the tips were already computed,
					// so only the reward's items change.
					if (TKitchen.instance.lovedYou)
					{
						if (utils.XmlDataAdapter.attrAsInt(_xml, "specialTips") > 0 && !_specialGuest.isMonster
							|| _specialGuest.isUnknown && utils.XmlDataAdapter.attrAsInt(_specialGuest.guestXML, "specialTips") > 0)
						{
							for (int i = 0; i < _items.Count; i++)
							{
								System.Xml.XmlNode itemNode = _items[i].itemXML;

								int loveAndSpecial = (int)(utils.XmlDataAdapter.attrAsInt(itemNode, "gold") * LOVE_AND_SPECIAL_MULTIPLIER);
								itemNode.Attributes["gold"].Value = loveAndSpecial.ToString();
							}
						}
					}

					string extraItemName = string.Empty;
					// A full-hearts guest adds one lottery fish while the lottery is active, shown
					// as an extra reward item.
					if (needResipies.countHeart == MAX_HP && app.Game.instance.user.lotteryModel.active)
					{
						extraItemName = "picLotteryFish";
						app.Game.instance.user.lotteryModel.currentFish++;
						TKitchen.instance.lotteryFish++;
					}

					// The reward shows the served items and tips; when it completes, it calls
					// free(true) so the guest is removed without freeing the reward again.
					reward = new rewardLib.TReward(_items, tips, delegate (rewardLib.TReward.CompleteResult res)
					{
						free((object)true);
					}, _container, extraItemName);
					utils.UnityAdapter.addChild(TKitchen.instance.clip.rewardLayer, reward.movieClip);
					reward.movieClip.position = _clientClip.bottomMarker.position;
					// Its own Canvas and raycaster draw the reward above the kitchen and let it
					// receive clicks.
					UnityEngine.Canvas rewardCanvas = reward.movieClip.gameObject.AddComponent<UnityEngine.Canvas>();
					rewardCanvas.overrideSorting = true;
					rewardCanvas.sortingLayerName = "Kitchen";
					rewardCanvas.sortingOrder = 1;
					rewardCanvas.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();

					checkTouristBonus();

					if (emptyHearts > 0)
					{
						utils.TAddAnimation.addAnimations(_mwutils, "picHeart", _clientClip.transform,
															TKitchen.instance.clip.heart_progress_mc_heart, MAX_HP,
															TKitchen.instance.clip.UI);
					}

					checkGuestsSound("soundHappy");
				}
			}
		}

		/// <summary>
		/// Spawns new guests from the location's man list and returns how many got a seat; the
		/// returned count excludes guests that found no place.
		/// </summary>
		public static int showGuestsList(Kitchen.MainGameView kitchenView, System.Xml.XmlNode xml, System.Action<object> onClickGuest = null, bool addMaxClient = false, string value = "", Zenject.DiContainer container = null)
		{
			int count = 0;
			int maxClient = 1;

			if (TKitchen.instance == null)
			{
				return count;
			}

			int listLength;

			System.Collections.Generic.List<System.Xml.XmlNode> xmlClientSound = utils.XmlDataAdapter.getChildrenOfType(app.Game.instance.gameXML["clientsSound"], "client");

			// Spawning happens only while the round is unfinished, and either the location is
			// timed or guests from the list remain.
			if ((TTimeCounter.win == null || !TTimeCounter.win.finished)
				&& (utils.XmlDataAdapter.attrAsInt(TKitchen.instance.loc.location.xml, "time") != 0 || TKitchen.instance.currentClient < TKitchen.instance.xmlClientCount))
			{
				// Counts consecutive seats from place2X upward, e.g. place2X to place4X give 4.
				while (utils.XmlDataAdapter.hasOwnProperty(TGuest.mansXML, "place" + (maxClient + 1) + "X")) { maxClient++; }
				if (utils.XmlDataAdapter.attrAsInt(xml, "count") > 0)
				{
					// With a "count" limit, the first pass (or addMaxClient) fills up to
					// min(seats, count); later passes add one guest.
					if (TKitchen.instance.currentClient == 0 || addMaxClient)
					{
						maxClient = UnityEngine.Mathf.Min(maxClient, utils.XmlDataAdapter.attrAsInt(xml, "count"));
					}
					else
					{
						maxClient = 1;
					}
				}
				else
				{
					// Without a limit, each occupied seat reduces the number to spawn.
					for (int i = 0; i < TGuest.placesMask.Length; i++)
					{
						TGuest guest = TGuest.placesMask[i];
						if (guest != null)
							maxClient--;
					}
				}

				if (TKitchen.instance.askAdd3Clients)
				{
					maxClient = 3;
				}

				// Indexes past the list wrap, e.g. with xmlClientCount 8, i = 9 uses entry 1.
				for (int i = TKitchen.instance.currentClient; i < TKitchen.instance.currentClient + maxClient; i++)
				{
					listLength = i;
					if (i >= TKitchen.instance.xmlClientCount)
					{
						listLength = i % TKitchen.instance.xmlClientCount;
					}
					if (TKitchen.instance.stay && xml.ChildNodes[listLength] == null)
					{
						listLength = TKitchen.instance.xmlClientCount - i;
					}
					if (xml.ChildNodes.Count <= 3 && TKitchen.instance.askAdd3Clients)
					{
						listLength = 0;
					}

					TGuest guest;
					// With withoutOldJapanese set, index 0 is replaced by the next child.
					if (withoutOldJapanese && listLength == 0)
					{
						guest = container.Resolve<TGuest>();
						guest.init(kitchenView, xml.ChildNodes[listLength + 1], onClickGuest, xmlClientSound);
					}
					else
					{
						// checkBlondesPosition may reorder the location's man list or return a
						// substitute node; when it returns null, the list entry at that index is
						// used.
						var x = checkBlondesPosition(listLength, container.Resolve<Engine.IRandom>());
						x = (x == null) ? xml.ChildNodes[listLength % xml.ChildNodes.Count] : x;
					    guest = container.Resolve<TGuest>();
						guest.init(kitchenView, x, onClickGuest, xmlClientSound);
					}

					if (guest.movieClip != null && guest.movieClip.parent != null)
					{
						count++;
					}
				}
				// currentClient advances by the planned amount even when some guests got no seat.
				TKitchen.instance.currentClient += maxClient;
			}

			if (guestsNow.Count < 1 && onComplete != null)
			{
				onComplete();
			}

			return count;
		}

		/// <summary>
		/// Pauses or resumes every guest in guestsNow.
		/// </summary>
		public static void allGuestsPause(bool paused)
		{
			if (guestsNow != null)
			{
				for (int i = 0; i < guestsNow.Count; i++)
				{
					TGuest guest = guestsNow[i];
					guest.pause(paused);
				}
			}
		}

		/// <summary>
		/// Turns gloom back on if this guest has pic 17, leaves loved mode, and restarts the heart
		/// countdown.
		/// </summary>
		public void resetLovedMode()
		{
			checkGloomMode(true, this);
			_lovedMode = false;
			utils.UnityAdapter.visible(needResipies.lovedMode, false);
			showHPTime();
		}

		/// <summary>
		/// Restarting at 0 makes the next guest _id 1 again, so it gets the 1 second start and
		/// matches unknownAt and monsterAt from the beginning.
		/// </summary>
		public static void resetGuestsCounter()
		{
			TGuest._count = 0;
		}

		/// <summary>
		/// Subtracts the item's "recovery" from hearts lost, floored at 0, e.g. hpTime 3 with
		/// recovery 2 gives 1; the countdown then restarts in the ordering state.
		/// </summary>
		private void heartsRecovery(itemsLib.TItem item)
		{
			stop(showHPTime);

			hpTime -= utils.XmlDataAdapter.attrAsInt(item.itemXML, "recovery");
			if (hpTime < 0)
			{
				hpTime = 0;
			}

			showRecipePanel(1);
			showHPTime();
		}

		/// <summary>
		/// Unpauses the game, re-enables every item and device, then serves each needed dish with a
		/// freshly created item.
		/// </summary>
		public void autoServe()
		{
			if (!enabledClient)
			{
				return;
			}
			TKitchen.instance.instantDish = false;
			app.Game.instance.paused = false;
			TKitchen.instance.paused = false;

			for (int i = 0; i < _kitchenView.itemsCount(); i++)
			{
				ItemView itemView = _kitchenView.items_getChild(i).GetComponent<ItemView>();
				if (itemView != null)
				{
					itemView.mouseEnabled = true;
				}
				else
				{
					ItemDeviceView deviceView = _kitchenView.items_getChild(i).GetComponent<ItemDeviceView>();
					deviceView.mouseEnabled = true;
				}
			}
			for (int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest guest = TGuest.placesMask[i];
				if (guest != null)
				{
					guest.resetMovieClipFilters();
				}
			}

			// A snapshot is used because serveGuest removes entries from neededDishId during the
			// loop.
			int[] neededIds = neededDishId.ToArray();
			for (int i = 0; i < neededIds.Length; i++)
			{
				itemsLib.TItem newItem = _container.Resolve<itemsLib.TItem>();
				newItem.init(neededIds[i]);
				serveGuest(newItem);
			}
		}

		private void resetMovieClipFilters()
		{
			_log.logWarning("NOT IMPLEMENTED");
		}

		/// <summary>
		/// Unknown slots are checked first and win over monster slots; the i-th id in unknownAt or
		/// monsterAt maps to the i-th unknown or monster node in the location's mans XML.
		/// </summary>
		private SpecialGuestInfo checkSpecialGuestAtThisId()
		{
			SpecialGuestInfo specialGuest = new SpecialGuestInfo{ isUnknown = false, isMonster = false, guestXML = null };

			System.Collections.Generic.List<System.Xml.XmlNode> unknownGuests = utils.XmlDataAdapter.getChildrenOfType(TKitchen.instance.locXML["mans"], "unknown");
			System.Collections.Generic.List<System.Xml.XmlNode> monsterGuests = utils.XmlDataAdapter.getChildrenOfType(TKitchen.instance.locXML["mans"], "monster");

			for (int i = 0; i < TKitchen.instance.unknownAt.Count; i++)
			{
				if (_id == TKitchen.instance.unknownAt[i])
				{
					specialGuest.isUnknown = true;
					specialGuest.unknownIndex = i;
					specialGuest.guestXML = unknownGuests[i];
					specialGuest.unknownShowFirst = utils.XmlDataAdapter.attrAsString(unknownGuests[i], "showFirst") == "true";
					return specialGuest;
				}
			}

			for (int i = 0; i < TKitchen.instance.monsterAt.Count; i++)
			{
				if (_id == TKitchen.instance.monsterAt[i])
				{
					specialGuest.isMonster = true;
					specialGuest.monsterIndex = i;
					specialGuest.guestXML = monsterGuests[i];
					break;
				}
			}

			return specialGuest;
		}

		private bool isMonster(int guestId)
		{
			for (int i = 0; i < TKitchen.instance.monsterAt.Count; i++)
			{
				if (guestId == TKitchen.instance.monsterAt[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The monster's departure takes this guest: it counts as lost, shows frame 1, disables
		/// clicks, and after a 1.5 s AlienRay effect starts hideWithMonsterAnimation.
		/// </summary>
		private void hideWithMonster()
		{
			TKitchen.instance.visitorsLost++;
			itemRecepies = null;
			showRecipePanel(2);

			_tSounds.PlaySound(sound.SoundConstants.TIMER_CLOSE);
			// MAX_HP / MAX_HP is 1, the same frame hideGuest uses.
			gotoAnimation(MAX_HP / MAX_HP);

			if (utils.XmlDataAdapter.attrAsInt(TKitchen.instance.loc.location.xml, "time") == 0)
			{
				TKitchen.instance.mansCount--;
			}

			stop(showHPTime);
			enabledClient = false;
			needResipies.gameObject.SetActive(false);

			if (TKitchen.instance != null && TKitchen.instance.possibleToLose != 0 && TKitchen.instance.visitorsLost == TKitchen.instance.possibleToLose && !TKitchen.instance.stay)
			{
				Engine.Window win = _uiManager.showWindow(typeof(Kitchen.TContinuationWindow));
				((Kitchen.ITContinuationModel)win.model).setData(false);
			}

			checkGloomMode(false, this, false);

			_log.logWarning("NOT IMPLEMENTED");

			var movie = _library.createMovieClip("AlienRay");
			movie.SetParent(_clientContainer);
			movie.localPosition = _clientClip.gameObject.transform.localPosition;
			movie.localScale = _clientClip.gameObject.transform.localScale;

			timer.setDelay(1500);
			timer.onTimer += hideWithMonsterAnimation;
			timer.start();
		}

		/// <summary>
		/// Slides the guest 550 units up in 0.3 s, then frees it.
		/// </summary>
		private void hideWithMonsterAnimation(Engine.Time.TimerEvent evt)
		{
			stop(hideWithMonsterAnimation);

			tween = _coroutineHost.StartCoroutine(
				simpleTween(_clientClip.transform.localPosition.y, _clientClip.transform.localPosition.y + 550f, 0.3f, delegate (float progress)
				{
					var _y = _clientClip.transform.localPosition;
					_y.y = progress;
					_clientClip.transform.localPosition = _y;
				}, delegate
				{
					free();
				})
			);
		}

		/// <summary>
		/// Interpolates from one value to another over duration seconds and reports each value.
		/// Time stops advancing while the static _pause is set, and completed runs once the end is
		/// reached.
		/// </summary>
		private System.Collections.IEnumerator simpleTween(float from, float to, float duration, System.Action<float> progress, System.Action completed = null)
		{
			float time = 0;
			while (time < duration)
			{
				// The first update happens one frame after start.
				yield return null;
				if (!_pause)
				{
					time += UnityEngine.Time.deltaTime;
					if (time > duration)
					{
						time = duration;
					}

					// For 0 to 1 over 0.5 s, 0.25 s elapsed gives norm 0.5 and value 0.5.
					float norm = time / duration;
					float val = UnityEngine.Mathf.Lerp(from, to, norm);

					progress(val);
				}
			}

			if (completed != null)
			{
				completed();
			}
		}

		/// <summary>
		/// Plays only when game animations are enabled; otherwise it stops the clip, unless the
		/// tutorial is visible.
		/// </summary>
		private void startAndStopAnimation(bool animationStart)
		{
			if (animationStart && app.Game.instance.playGameAnimations)
			{
				_clientClip.play();
			}
			else if (!_tutorial.Visible)
			{
				_clientClip.stop();
			}
		}

		/// <summary>
		/// A negative value is ignored, 0 restores every heart, and a positive value restores that
		/// many, e.g. hpTime 3 with value 2 gives 1. Loved mode then stops further heart loss.
		/// </summary>
		public void magicianHeartsRecovery(int value)
		{
			if (value < 0)
			{
				return;
			}
			hpTime -= (value == 0) ? hpTime : value;
			hpTime = hpTime < 0 ? 0 : hpTime;
			_lovedMode = true;

			// If the order is already shown, hearts and frame are redrawn in place; otherwise the
			// order is shown now.
			if (recipeState > 0)
			{
				stop(showHPTime);
				needResipies.hp_mc_gotoAndStop(MAX_HP - hpTime);
				this.gotoAnimation((MAX_HP - hpTime));
				showRecipePanel(1);
			}
			else
			{
				stop(showRecepies);
				showRecepies();
			}
		}

		/// <summary>
		/// Leaves loved mode and restarts the countdown from the current hpTime.
		/// </summary>
		public void resetMagicianHearts()
		{
			_lovedMode = false;
			utils.UnityAdapter.visible(needResipies.lovedMode, false);
			stop(showHPTime);
			showHPTime();
		}

		public static int count => _count;

		/// <summary>
		/// Only guests with a time, client or scroll bonus get a chest, and unknown guests only
		/// with addScroll. Monsters and stay mode never get one.
		/// </summary>
		public void checkTouristBonus()
		{
			if (utils.XmlDataAdapter.attrAsInt(_xml, "addtime") <= 0
				&& utils.XmlDataAdapter.attrAsInt(_xml, "addсlients") <= 0
				&& utils.XmlDataAdapter.attrAsString(_xml, "addScroll") != "true"
				&& !_specialGuest.isUnknown)
			{
				return;
			}
			if (_specialGuest.isUnknown && utils.XmlDataAdapter.attrAsString(_specialGuest.guestXML, "addScroll") != "true")
			{
				return;
			}
			if (_specialGuest.isMonster)
			{
				return;
			}
			
			if (!TKitchen.instance.stay)
			{
				bool isScrollSmall = (_specialGuest.isUnknown) ? utils.XmlDataAdapter.attrAsString(_specialGuest.guestXML, "addScroll") == "true" : utils.XmlDataAdapter.attrAsString(_xml, "addScroll") == "true" ;

				if (utils.XmlDataAdapter.attrAsInt(TKitchen.instance.loc.location.xml, "time") > 0)
				{
					// Elapsed seconds are time minus timeLeft/1000, e.g. time 120 with timeLeft
					// 75000 gives 45; below 30 no chest is given.
					int timeLeft = TTimeCounter.win.timeLeft / 1000;
					int gameTime = TTimeCounter.win.time - timeLeft;
					if (gameTime >= 30)
					{
						rewardChest = new rewardLib.TRewardChest(utils.XmlDataAdapter.attrAsInt(_xml, "addtime"), isScrollSmall ? "gold" : "time", _container);
					}
					else
					{
						return;
					}
				}
				else
				{
					// In untimed locations no chest is given while mansCount is under the location
					// count and not above the number of active seated guests.
					if (TKitchen.instance.mansCount < utils.XmlDataAdapter.attrAsInt(TKitchen.instance.locXML["mans"], "count"))
					{
						int activeCount = 0;
						for (int i = 0; i < TGuest.placesMask.Length; i++)
						{
							TGuest guest = TGuest.placesMask[i];
							if (guest != null && guest.activeClient)
							{
								activeCount++;
							}
						}
						if (TKitchen.instance.mansCount <= activeCount)
						{
							return;
						}
					}
					rewardChest = new rewardLib.TRewardChest(utils.XmlDataAdapter.attrAsInt(_xml, "addсlients"), isScrollSmall ? "gold" : "guest", _container);
				}
			}
			else
			{
				return;
			}

			if (TKitchen.instance != null)
			{
				// The chest sits 0.25 units below the guest's bottom marker on the reward layer
				// and is kept in rewardChests.
				rewardChest.movieClip.SetParent(TKitchen.instance.clip.rewardLayer);
				rewardChest.movieClip.transform.localScale = UnityEngine.Vector3.one;
				var _pos = _clientClip.bottomMarker.position;
				_pos.y -= 0.25f;
				rewardChest.movieClip.position = _pos;
				TGuest.rewardChests.Add(rewardChest);
			}
		}

		/// <summary>
		/// Only a normal guest with pic 17 can switch gloomMode, and never while the kitchen is
		/// loved or when the mode already matches. Switching off is refused while another such
		/// guest is still seated.
		/// </summary>
		public void checkGloomMode(bool activate, TGuest gloomMaker, bool satisfied = true)
		{
			if (utils.XmlDataAdapter.attrAsInt(gloomMaker._xml, "pic") != 17)
			{
				return;
			}
			if (TGuest.gloomMode == activate)
			{
				return;
			}
			if (TKitchen.instance.lovedYou)
			{
				return;
			}
			if (gloomMaker._specialGuest.isUnknown || gloomMaker._specialGuest.isMonster)
			{
				return;
			}

			TGuest.gloomMode = activate;
			if (!TGuest.gloomMode)
			{
				for (int i = 0; i < TGuest.placesMask.Length; i++)
				{
					TGuest guest = TGuest.placesMask[i];
					if (guest != null && guest != gloomMaker)
					{
						if (utils.XmlDataAdapter.attrAsInt(guest._xml, "pic") == 17 && !guest._specialGuest.isUnknown && !guest._specialGuest.isMonster)
						{
							TGuest.gloomMode = true;
							return;
						}
					}
				}
			}

			// Other ordering guests join gloom or are rescued with recovery dish 88 (satisfied) or
			// 89; guests not yet ordering just show the first overlay.
			for (int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest guest = TGuest.placesMask[i];
				if (guest != null && guest != gloomMaker)
				{
					if (guest.activeClient && guest.recipeState > 0)
					{
						if (TGuest.gloomMode)
						{
							joiningIntoGloomMode(guest);
						}
						else
						{
							int satifiedRecipeId = satisfied ? 88 : 89;
							salvationFromGloomMode(guest, satifiedRecipeId);
						}
					}
					else
					{
						utils.UnityAdapter.visible(guest.needResipies.color[0], true);
					}
				}
			}
		}

		/// <summary>
		/// Shortens the heart timeout by 4 seconds, with a 2 second floor when the result is 1 or
		/// less: 10 gives 6, 5 gives 2. It also takes one lost heart back before restarting the
		/// countdown.
		/// </summary>
		public void joiningIntoGloomMode(TGuest guest)
		{
			if (utils.XmlDataAdapter.attrAsInt(guest._xml, "pic") == 17 && !guest._specialGuest.isUnknown && !guest._specialGuest.isMonster)
			{
				return;
			}

			guest.guestOneHeartTimeoutFast = guest.guestOneHeartTimeout - GLOOM_MODE_DECREMENT;
			guest.guestOneHeartTimeoutFast = (guest.guestOneHeartTimeoutFast <= 1.0f) ? 2.0f : guest.guestOneHeartTimeoutFast;
			utils.UnityAdapter.visible(guest.needResipies.color[0], false);
			utils.UnityAdapter.visible(guest.needResipies.color[1], true);
			guest.needResipies.hp_mc_toGray();
			guest.stop(guest.showHPTime);
			guest.hpTime--;
			guest.hpTime = guest.hpTime < 0 ? 0 : guest.hpTime;

			guest.showHPTime();
		}

		/// <summary>
		/// Restores the normal timeout and recovers hearts with the given dish's recovery amount,
		/// then clears all gloom overlays and the gray heart filter.
		/// </summary>
		public void salvationFromGloomMode(TGuest guest, int recoveryDishId)
		{
			guest.guestOneHeartTimeoutFast = guest.guestOneHeartTimeout;

			itemsLib.TItem item = _container.Resolve<itemsLib.TItem>();
			item.init(recoveryDishId);
			guest.heartsRecovery(item);

			utils.UnityAdapter.visible(guest.needResipies.color[0], false);
			utils.UnityAdapter.visible(guest.needResipies.color[1], false);
			utils.UnityAdapter.visible(guest.needResipies.color[2], false);
			guest.needResipies.hp_mc_resetFilter();
		}

		/// <summary>
		/// Ends gloom and rescues every ordering guest whose pic is not 17 with dish 88.
		/// </summary>
		public void salvationWithBoost()
		{
			if (!TGuest.gloomMode)
			{
				return;
			}
			TGuest.gloomMode = false;

			for (int i = 0; i < TGuest.placesMask.Length; i++)
			{
				TGuest guest = TGuest.placesMask[i];
				if (guest != null && utils.XmlDataAdapter.attrAsInt(guest._xml, "pic") != 17 && guest.activeClient && guest.recipeState > 0)
				{
					salvationFromGloomMode(guest, 88);
				}
			}
		}

		/// <summary>
		/// Keeps two normal pic-17 guests from being seated at once, and keeps pic 17 off positions
		/// reserved for unknown or monster ids (currentIndex + 1, since ids are 1-based).
		/// </summary>
		private static System.Xml.XmlNode checkBlondesPosition(int currentIndex, Engine.IRandom random)
		{
			System.Xml.XmlElement mansXML = TKitchen.instance.locXML["mans"];
			System.Collections.Generic.List<System.Xml.XmlNode> mansList = utils.XmlDataAdapter.getChildrenOfType(mansXML, "man");
			currentIndex %= mansList.Count;

			if (utils.XmlDataAdapter.attrAsInt(mansList[currentIndex], "pic") != 17)
			{
				return null;
			}

			bool needToReplace = false;
			if (TGuest.placesMask != null)
			{
				for (int i = 0; i < TGuest.placesMask.Length; i++)
				{
					TGuest guest = TGuest.placesMask[i];
					if (guest != null && utils.XmlDataAdapter.attrAsInt(guest._xml, "pic") == 17 && !guest._specialGuest.isUnknown && !guest._specialGuest.isMonster)
					{
						needToReplace = true;
					}
				}
			}

			if (TKitchen.instance.unknownAt.IndexOf(currentIndex + 1) >= 0)
			{
				needToReplace = true;
			}

			if (TKitchen.instance.monsterAt.IndexOf(currentIndex + 1) >= 0)
			{
				needToReplace = true;
			}

			if (needToReplace)
			{
				// The first later entry without pic 17 takes this position and a clone of the
				// current entry takes its place; null is returned so the caller reads its list.
				System.Xml.XmlNode currentXML = mansXML.ChildNodes[currentIndex].Clone();
				for (int i = currentIndex; i < TKitchen.instance.xmlClientCount; i++)
				{
					if (utils.XmlDataAdapter.attrAsInt(mansList[i], "pic") != 17)
					{
						mansXML.ReplaceChild(mansList[i], mansXML.ChildNodes[currentIndex]);
						mansXML.ReplaceChild(currentXML, mansXML.ChildNodes[i]);
						needToReplace = false;
						break;
					}
				}
				if (needToReplace)
				{
					// When no swap is possible, a clone with a random pic from random.Range(0, 3)
					// is returned instead.
					currentXML.Attributes["pic"].Value = random.Range(0, 3).ToString();
					return currentXML;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs once, 1 second after a showFirst unknown guest revealed its dish, then detaches and
		/// drops its timer and shows the unknown icon.
		/// </summary>
		private void changeToUnknownRecipe(Engine.Time.TimerEvent evt)
		{
			if (unknownRecipeTimer != null)
			{
				unknownRecipeTimer.stop();
				unknownRecipeTimer.onTimer -= changeToUnknownRecipe;
				unknownRecipeTimer = null;
			}

			itemRecepies = uiLib.ItemIcon.getIcon(_library.createObject<UnityEngine.Sprite>("unknown"));
			needResipies.setItemImage(itemRecepies);
		}

		public System.Collections.Generic.List<int> getDishId => neededDishId;

		public UnityEngine.GameObject NeedResipies => needResipies.gameObject;

		/// <summary>
		/// Plays the named sound attribute of every client sound entry whose id matches the guest's
		/// pic, after conversion for special guests.
		/// </summary>
		private void checkGuestsSound(string soundName)
		{
			int picType = _guestCustomizer.convertSoundId(_specialGuest, utils.XmlDataAdapter.attrAsInt(this._xml, "pic"));

			for (int i = 0; i < _xmlClientSound.Count; i++)
			{
				System.Xml.XmlNode soundXmlList = _xmlClientSound[i];
				if (picType == utils.XmlDataAdapter.attrAsInt(soundXmlList, "id"))
				{
					string soundPath = utils.XmlDataAdapter.attrAsString(soundXmlList, soundName);
					_tSounds.PlaySound(soundPath);
				}
			}
		}

		public itemsLib.TItem newTItem(int itemId)
		{
			itemsLib.TItem item = _container.Resolve<itemsLib.TItem>();
			item.init(itemId);
			return item;
		}

		/// <summary>
		/// Special-guest data for one guest; the indexes point into TKitchen's unknownAt and
		/// monsterAt lists and stay -1 when not set.
		/// </summary>
		public class SpecialGuestInfo
		{
			public System.Xml.XmlNode guestXML;
			public bool isUnknown = false;
			public int unknownIndex = -1;
			public bool unknownShowFirst = false;
			public bool isMonster = false;
			public int monsterIndex = -1;
		}

	}
#pragma warning restore 109
}
