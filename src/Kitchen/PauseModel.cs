/*
 * Backs the in-game pause window. It sets the game's pause flags on init and clears them on
 * destroy. Its sound and music toggles act on the shared sound settings object. Exit and replay
 * are reported to the main game model as kitchen results. Booster purchases are checked against
 * the player's highest open level, and booster counts are published through OnChanged. Every state
 * change the presenter sees comes through OnChanged with the field name and the old and new
 * values.
 */
namespace Kitchen
{
	using Engine;
    using Engine.Localization;
    using UnityEngine;
	using PopupManagers;
	using Models;
	using app;
	using utils;
	using kitchenLib;
	using Xmls;

	public class PauseModel : IPauseModel
	{

		private readonly IUIManager _uiManager;
		private readonly IMUser _user;
        private readonly GameXmlWrapper _gameXml;
		private readonly ILog _log;
        private readonly ILocalization _localization;
		private readonly Zenject.DiContainer _container;
		private readonly TSounds _tSounds;
		private readonly IApplicationPauseManager _pauseManager;
		/// <summary>
		/// Set only by setData, and gotoMap and replay dereference it, so setData must run before
		/// either of them.
		/// </summary>
		private IMainGameModel _mainGameModel;
		
		public PauseModel (
			IUIManager uiManager, 
			IMUser user,
			GameXmlWrapper gameXML,
			ILog log,
			ILocalization localization,
			TSounds tsounds,
			IApplicationPauseManager pauseManager,
			Zenject.DiContainer container)
		{
			_uiManager = uiManager;
			_user = user;
            _gameXml = gameXML;
			_log = log;
            _localization = localization;
			_tSounds = tsounds;
			_pauseManager = pauseManager;
			_container = container;
		}
		public int level { get; private set; }


		#region IWindowModel
		public System.Action<string, object, object> OnChanged { get; set; }


		public void setData(IMainGameModel mainGameModel)
		{
			_mainGameModel = mainGameModel;
		}
		/// <summary>
		/// True from user level 8 upward, so a player on level 7 still has no exit.
		/// </summary>
		public bool isExitEnabled {
			get {
				return _user.level > 7;
			}
		}

		public bool GetSoundPrefs() {
			return _tSounds.soundsOn;
		}
		public bool GetMusicPrefs() {
			return _tSounds.musicOn;
		}

		public void ToggleMuteSounds() {
			_tSounds.soundsOn = !_tSounds.soundsOn;
		}

		public void ToggleMuteMusic() {
			_tSounds.musicOn = !_tSounds.musicOn;
		}

		/// <summary>
		/// Tells the running kitchen, if there is one, that the location failed, then hands the
		/// main game model an EXIT_FROM_LEVEL result.
		/// </summary>
		public void gotoMap() {
			if (TKitchen.instance != null) {
				TKitchen.instance.locationFailed();
			}
			_mainGameModel.kitchenFinished(new KitchenResult() {type = "EXIT_FROM_LEVEL"});
		}
		public void replay(){
			_mainGameModel.kitchenFinished(new KitchenResult(){type = "RESULT_REPLAY" });
		}

		public void close() {
			_uiManager.closeWindow(this);
		}
		/// <summary>
		/// Only Music and Sound do anything here, and each flips its current setting; stateOn is
		/// not consulted, so the view's toggle state and the stored setting must already agree. The
		/// other options fall through without effect.
		/// </summary>
		public void optionChanged(Option option, bool stateOn) {
			switch (option) {
				case Option.AnimationLevel:
					break;
				case Option.AnimationMap:
					break;
				case Option.Fullscreen:
					break;
				case Option.Music:
					ToggleMuteMusic();
					break;
				case Option.Sound:
					ToggleMuteSounds();
					break;
			}
		}

		/// <summary>
		/// Publishes the current booster counts first, then pauses through the pause manager and
		/// both game singletons; destroy reverses each of these pauses.
		/// </summary>
		public void init() {
			checkBoosterButtons();

			// Counted with the application's pauses, so a resume leaves the game paused behind
			// this window.
			_pauseManager.PauseGame();
			Game.instance.paused = true;
			TKitchen.instance.paused = true;
		}

		public void destroy() {
			_pauseManager.UnpauseGame();
			Game.instance.paused = false;
			// The kitchen flag is cleared only when the kitchen singleton still exists.
			if (TKitchen.instance != null) {
				TKitchen.instance.paused = false;
			}
		}

        /// <summary>
        /// When the booster's "level" attribute is above the player's highest open level, for
        /// example level 30 against 25, nothing is bought. Instead cantBuyItem is set so the
        /// presenter can show a tooltip. Otherwise the ingame item xml is wrapped as pack data with
        /// the user's item attached and handed to a buy resolver taken from the container.
        /// </summary>
        public void ingameBoosterBuy(int boosterId)
        {
			MItem item = _user.items.find(boosterId);
			if (_user.maxOpenLevelId < item.xml.attrAsInt("level", false))
			{
				cantBuyItem = item;
				return;
			}

            var xml = _gameXml.getIngameItem(boosterId);
			itemsLib.ItemData data = new itemsLib.ItemData(xml, _localization, "pack");
            data.item = item;

			var buyResolver = _container.Resolve<buy.Buy>();
			// checkBoosterButtons is the completion callback, so all three counts are re-read from
			// the user's items after the purchase.
			buyResolver.item(data, checkBoosterButtons);
		}

		private void checkBoosterButtons() {
            _gameXml["ingameItems"].foreachChild((item) => {
                refreshBoosterButtons(item.attrAsInt("id", false));
            });
		}

		/// <summary>
		/// Only ids 203, 204 and 205 are stored, and other ids from the ingame list are read and
		/// dropped. For example, id 204 with count 3 sets instantCookCount to 3 and raises its
		/// change event.
		/// </summary>
		private void refreshBoosterButtons(int id) {
			MItem item = _user.items.find(id);
			int count = item.count;

			switch (id) {
				case 203: heartBlastCount = count; break;
				case 205: instantDishCount = count; break;
				case 204: instantCookCount = count; break;
			}
        }
		#endregion //IWindowModel
		#region IPauseModel
		public const string field_cantBuyItem = "cantBuyItem";
		private MItem _cantBuyItem;
		/// <summary>
		/// Raises OnChanged only when the reference changes, so the presenter resets it to null
		/// after each tooltip and a repeat attempt on the same item notifies again.
		/// </summary>
		public MItem cantBuyItem {
			get { return _cantBuyItem; }
			set {
				if (_cantBuyItem != value) {
					MItem oldValue = _cantBuyItem;
					_cantBuyItem = value;
					WindowModelHelper.safeCall(OnChanged, "cantBuyItem", oldValue, _cantBuyItem);
				}
			}
		}

		public const string field_instantDishCount = "instantDishCount";
		private int _instantDishCount;
		/// <summary>
		/// Like the other counts, assigning an unchanged value raises no event, so refreshing after
		/// a purchase notifies only the counts that moved.
		/// </summary>
		public int instantDishCount
		{
			get	{
				return _instantDishCount;
			}
			set	{
				if (_instantDishCount != value)	{
					int oldValue = _instantDishCount;
					_instantDishCount = value;
					WindowModelHelper.safeCall(OnChanged, "instantDishCount", oldValue, _instantDishCount);
				}
			}
		}

		public const string field_instantCookCount = "instantCookCount";
		private int _instantCookCount;
		public int instantCookCount	{
			get	{
				return _instantCookCount;
			}
			set	{
				if (_instantCookCount != value)	{
					int oldValue = _instantCookCount;
					_instantCookCount = value;
					WindowModelHelper.safeCall(OnChanged, "instantCookCount", oldValue, _instantCookCount);
				}
			}
		}

		public const string field_heartBlastCount = "heartBlastCount";
		private int _heartBlastCount;
		public int heartBlastCount	{
			get	{
				return _heartBlastCount;
			}
			set	{
				if (_heartBlastCount != value)	{
					int oldValue = _heartBlastCount;
					_heartBlastCount = value;
					WindowModelHelper.safeCall(OnChanged, "heartBlastCount", oldValue, _heartBlastCount);
				}
			}
		}
		#endregion //IPauseModel
	}
}
