/*
 * Backs the developer console. It exposes editable values (resource amounts, a level number, the
 * advertising id and a tester flag) whose setters raise OnChanged with the field name, the old
 * value and the new value. Resource edits are applied to both the local server user and the
 * in-game user. It also resolves the device advertising id at init, registers the device as a
 * tester with the server, and switches backend hosts, which are saved in PlayerPrefs and pushed to
 * FlashVars. It can trigger a cheat win or loss on the running kitchen.
 */
using System;
using app;
using Engine;
using Engine.Guid;
using Engine.Impl.UI.C;
using externalLib;
using Net;
using Purchases;
using Server;
using kitchenLib;
using UnityEngine;

namespace Kitchen {
	public class DevConsolePopupModel : IDevConsolePopupModel {
		private readonly IUIManager _uiManager;
		private readonly ILog _log;
		private readonly ProgressTransfer _progressTransfer;
		private readonly FlashVars _flashVars;
		private readonly IAdvertisingIdentifierProvider _advertisingIdentifierProvider;
		private readonly IServerFacade _serverFacade;
		private readonly SandboxDetector _sandboxDetector;

		public DevConsolePopupModel(IUIManager uiManager, ILog log, ProgressTransfer progressTransfer, FlashVars flashVars, IAdvertisingIdentifierProvider advertisingIdentifierProvider, IServerFacade serverFacade, SandboxDetector sandboxDetector) {
			_uiManager = uiManager;
			_log = log;
			_progressTransfer = progressTransfer;
			_flashVars = flashVars;
			_advertisingIdentifierProvider = advertisingIdentifierProvider;
			_serverFacade = serverFacade;
			_sandboxDetector = sandboxDetector;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public void close() {
			_uiManager.closeWindow(this);
			if (_needToRefresh) {
				_log.logError("NO REFRESH CODE");
			}
		}

		public void destroy() {
		}

		/// <summary>
		/// Asks the provider for the advertising id. An error takes precedence over disabled
		/// tracking; either one turns off tester registration and puts a message in advertisingId
		/// instead of an id. When getGuidAsync reports failure, the fallback text is set directly.
		/// </summary>
		public void init() {
			var success = _advertisingIdentifierProvider.getGuidAsync(delegate(
				string advertisingId, bool trackingEnabled, string error) {
				if (!string.IsNullOrEmpty(error)) {
					addAsTesterEnabled = false;
					this.advertisingId = "error: " + error;
					return;
				}

				if (!trackingEnabled) {
					addAsTesterEnabled = false;
					this.advertisingId = "tracking disabled";
					return;
				}

				addAsTesterEnabled = true;
				this.advertisingId = advertisingId;
			});
			if (!success) {
				addAsTesterEnabled = false;
				this.advertisingId = "can't to get idfa";
			}
		}

		/// <summary>
		/// Fetches the id again rather than reading advertisingId, which may hold a message instead
		/// of an id. An error or disabled tracking ends the call silently. On server success the id
		/// is added to the sandbox detector and the flag is cleared; a failure is only logged.
		/// </summary>
		public void addAsTester() {
			_advertisingIdentifierProvider.getGuidAsync((string advertisingId, bool trackingEnabled, string error) =>
				{
					if (!string.IsNullOrEmpty(error)) {
						return;
					}
					if(!trackingEnabled) {return;}
			
						_serverFacade.registerTester(
							(object res) =>
							{
								_log.log("REGISTER_TESTER: success");
								_sandboxDetector.addTesterAccount(advertisingId);
								addAsTesterEnabled = false;
							},
							(string err) =>
							{
								_log.log("REGISTER_TESTER: fail");
							},
							advertisingId);
				});
		}

		#region advertisingId

		public const string field_advertisingId = "advertisingId";

		private string _advertisingId = string.Empty;

		public string advertisingId {
			get { return _advertisingId; }
			set {
				// Every assignment is logged, but OnChanged fires only when the text actually
				// changes.
				_log.log("set advId=" + value);
				if (_advertisingId != value) {
					var oldValue = _advertisingId;
					_advertisingId = value;
					WindowModelHelper.safeCall(OnChanged, field_advertisingId, oldValue, _advertisingId);
				}
			}
		}

		#endregion advertisingId


		#region addAsTesterEnabled

		public const string field_addAsTesterEnabled = "addAsTesterEnabled";

		private bool _addAsTesterEnabled = false;

		public bool addAsTesterEnabled {
			// Reads false in the sandbox even when the stored flag is true. The setter compares
			// only against the stored flag, so a notification can fire while the value read back
			// stays false.
			get { return _addAsTesterEnabled && !_sandboxDetector.isSnadbox(string.Empty); }
			set {
				if (_addAsTesterEnabled != value) {
					var oldValue = _addAsTesterEnabled;
					_addAsTesterEnabled = value;
					WindowModelHelper.safeCall(OnChanged, field_addAsTesterEnabled, oldValue, _addAsTesterEnabled);
				}
			}
		}

		#endregion addAsTesterEnabled


		private bool _needToRefresh = false;

		/// <summary>
		/// Does nothing, and leaves the window open, when no kitchen level is running.
		/// </summary>
		public void win() {
			if (TKitchen.instance != null) {
				TKitchen.instance.CheatLevelWin();
				_uiManager.closeWindow(this);
			}
		}

		/// <summary>
		/// Does nothing, and leaves the window open, when no kitchen level is running.
		/// </summary>
		public void lose() {
			if (TKitchen.instance != null) {
				TKitchen.instance.CheatLevelLose();
				_uiManager.closeWindow(this);
			}
		}

		#region goldToAdd

		public const string field_goldToAdd = "goldToAdd";

		private int _goldToAdd = 0;

		/// <summary>
		/// Adds the matching *ToAdd amount to both the local server user and the in-game user, so
		/// the two stay in step. A zero amount is skipped and an unknown kind does nothing.
		/// Example: goldToAdd 50 with 200 gold gives 250 in both.
		/// </summary>
		public void addResource(string kind) {
			switch (kind) {
				case "gold":
					if (goldToAdd != 0) {
						LocalServer.instance.user.addGold(goldToAdd);
						Game.instance.user.gold += goldToAdd;
					}
					break;
				case "money":
					if (moneyToAdd != 0) {
						LocalServer.instance.user.addMoney(moneyToAdd);
						Game.instance.user.money += moneyToAdd;
					}
					break;
				case "keys":
					if (keysToAdd != 0) {
						LocalServer.instance.user.addKeys(keysToAdd);
						Game.instance.user.starKeys += keysToAdd;
					}
					break;

				case "level":
					_needToRefresh = true;
					_log.logFormat("set {0}: {1}", kind, passedLevel);
					_log.logError("level are not supported yet");
					break;
			}
		}

		/// <summary>
		/// Overwrites the resource instead of adding to it, using the same *ToAdd fields. Because 0
		/// is skipped, this path cannot set a resource to zero.
		/// </summary>
		public void setResource(string kind) {
			switch (kind) {
				case "gold":
					if (goldToAdd != 0) {
						LocalServer.instance.user.setGold(goldToAdd);
						Game.instance.user.gold = goldToAdd;
					}
					break;
				case "money":
					if (moneyToAdd != 0) {
						LocalServer.instance.user.setMoney(moneyToAdd);
						Game.instance.user.money = moneyToAdd;
					}
					break;
				case "keys":
					if (keysToAdd != 0) {
						LocalServer.instance.user.setKeys(keysToAdd);
						Game.instance.user.starKeys = keysToAdd;
					}
					break;
				case "goLevel":
					var newLevel = passedLevel;
					_needToRefresh = true;
					_log.logFormat("set {0}: {1}", kind, passedLevel);
					_log.logError("level are not supported yet");
					break;
				case "level":
					_needToRefresh = true;
					_log.logFormat("set {0}: {1}", kind, passedLevel);
					_log.logError("level are not supported yet");
					break;
			}
		}

		/// <summary>
		/// moneyToAdd, keysToAdd and passedLevel use the same setter pattern: they notify only on a
		/// real change, passing the old value and then the new one.
		/// </summary>
		public int goldToAdd {
			get { return _goldToAdd; }
			set {
				if (_goldToAdd != value) {
					var oldValue = _goldToAdd;
					_goldToAdd = value;
					WindowModelHelper.safeCall(OnChanged, field_goldToAdd, oldValue, _goldToAdd);
				}
			}
		}

		#endregion goldToAdd


		#region moneyToAdd

		public const string field_moneyToAdd = "moneyToAdd";

		private int _moneyToAdd = 0;

		public int moneyToAdd {
			get { return _moneyToAdd; }
			set {
				if (_moneyToAdd != value) {
					var oldValue = _moneyToAdd;
					_moneyToAdd = value;
					WindowModelHelper.safeCall(OnChanged, field_moneyToAdd, oldValue, _moneyToAdd);
				}
			}
		}

		#endregion moneyToAdd


		#region keysToAdd

		public const string field_keysToAdd = "keysToAdd";

		private int _keysToAdd = 0;

		public int keysToAdd {
			get { return _keysToAdd; }
			set {
				if (_keysToAdd != value) {
					var oldValue = _keysToAdd;
					_keysToAdd = value;
					WindowModelHelper.safeCall(OnChanged, field_keysToAdd, oldValue, _keysToAdd);
				}
			}
		}

		#endregion keysToAdd
		
		#region passedLevel

		public const string field_passedLevel = "passedLevel";

		private int _passedLevel = 0;
		public int passedLevel {
			get { return _passedLevel; }
			set {
				if (_passedLevel != value) {
					var oldValue = _passedLevel;
					_passedLevel = value;
					WindowModelHelper.safeCall(OnChanged, field_passedLevel, oldValue, _passedLevel);
				}
			}
		}

		#endregion passedLevel

		/// <summary>
		/// Does nothing when no ProgressTransfer was supplied.
		/// </summary>
		public void copyProgressToClipboard() {
			if (_progressTransfer != null) {
				_progressTransfer.copyProgressToClipboard();
			}
		}

		public void changeTutorialState(bool state) {
			app.Game.instance.enableTutorial = state;
		}

		// ============================================================================
		// hosts
		// ============================================================================

		#region hosts

		public const string field_hosts = "hosts";

		/// <summary>
		/// PlayerPrefs key under which the host list is stored as JSON.
		/// </summary>
		private const string HOSTS_KEY = "HOSTS_KEY";

		/// <summary>
		/// Null until hosts is first read, which calls initHosts.
		/// </summary>
		private HostInfo[] _hosts;

		/// <summary>
		/// One selectable backend. isActive is recomputed on load and on every selection, so its
		/// saved value is never used.
		/// </summary>
		public class HostInfo {
			public readonly string name;
			public readonly string url;
			public bool isActive;

			public HostInfo() {
			}

			public HostInfo(string name, string url, bool isActive) {
				this.name = name;
				this.url = url;
				this.isActive = isActive;
			}
		}

		public void setActiveHost(string name) {
			_log.logFormat("HOST_SELECTED: {0}", name);

			// The hosts load on first read; nothing may have read them before this call.
			for (var i = 0; i < hosts.Length; i++) {
				// Only a host whose name matches exactly becomes active, and all others are
				// cleared. An unknown name therefore leaves no host active and FlashVars
				// unchanged. If names repeat, Array.Find takes the first match.
				_hosts[i].isActive = name == _hosts[i].name;
			}

			var activeHost = Array.Find(_hosts, x => x.isActive);
			if (activeHost != null) {
				_flashVars.updateHost(activeHost.url);
			}

			// Saves the list so that initHosts reloads this choice on the next run.
			saveHostSettings();

			// для нотификации об изменениях
			hosts = _hosts;
		}

		private void saveHostSettings() {
			var data = Json.ToJson(_hosts);
			PlayerPrefs.SetString(HOSTS_KEY, data);
		}

		/// <summary>
		/// Falls back to three built-in hosts when nothing is saved. Activity then comes from a
		/// prefix match against the current request URL: a request URL made of a host's url plus a
		/// path marks that host active. If one url is a prefix of another, both hosts can be
		/// active.
		/// </summary>
		private void initHosts() {
			var data = PlayerPrefs.GetString(HOSTS_KEY, string.Empty);
			if (string.IsNullOrEmpty(data)) {
				_hosts = new[] {
					new HostInfo("dev", "https://dev.gamehost.example" , false),
					new HostInfo("prod", "https://prod.gamehost.example", false), 
					new HostInfo("test2", "http://test2.gamehost.example", false)
				};
			} else {
				_hosts = Json.ToObject<HostInfo[]>(data);
			}

			var url = _flashVars.getVar(FlashVars.REQUEST_URL).ToString();
			for (var i = 0; i < _hosts.Length; i++) {
				_hosts[i].isActive = url.StartsWith(_hosts[i].url);
			}
		}
		/// <summary>
		/// The setter notifies without comparing, so assigning the same array still raises
		/// OnChanged with identical old and new references.
		/// </summary>
		public HostInfo[] hosts {
			get {
				if (_hosts == null) {
					initHosts();
				}
				return _hosts;
			}
			set {
				var old = _hosts;
				_hosts = value;
				WindowModelHelper.safeCall(OnChanged, field_hosts, old, _hosts);
			}
		}

		#endregion hosts
	}
}
