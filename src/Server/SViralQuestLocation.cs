/*
 * Tracks one quest as a JsonData object that uses server-side field names, and saves it to the
 * user record in client-side shape. The constructor loads the stored quest, converts it to the
 * server view and sets questPass once the status is past start. isComplete fills in missing fields
 * and then promotes the quest to complete when group connect, the wall post, the friend count and
 * the level count all reach their thresholds. postOnWall, passLevel and isComplete change
 * questData and save it through convertToClientView. getData builds the view returned to callers.
 * levelIsAccess caches the first qualifying last-opened level, which gates passLevel.
 */
using Server;
using app;
using LitJson;
using UnityEngine;
using utils;

namespace Server {
	public class SViralQuestLocation {

		private const string REWARD_MONEY = "money";

		public static int SET_ALL_NEED_LEVELS_AFTER = 286;

		/// <summary>
		/// Levels below this never count. convertToServerView also starts counting passed levels
		/// from this level.
		/// </summary>
		public static int SHOW_AFTER_LEVEL = 17;

		public const int MAX_NEED_FRIENDS = 3;

		/// <summary>
		/// Caps the recorded level list, both in passLevel and when convertToServerView rebuilds
		/// the list.
		/// </summary>
		public const int MAX_NEED_LEVELS = 15;

		private bool questPass;
		private JsonData questData;
		/// <summary>
		/// -1 means not yet cached. levelIsAccess sets it once and nothing here resets it.
		/// </summary>
		private int lastPassLevel = -1;

		public SViralQuestLocation() {
			questData = new JsonData();
			questData.SetJsonType(JsonType.Object);
			JsonData jd = LocalServer.instance.user.getViralQuest();
			// A stored array, or no stored value, leaves questData as an empty object.
			if (jd != null && !jd.IsArray) {
				questData = convertToServerView(jd);
			}
			if (questData == null || questData.Count == 0) {
				checkLastPassLevel();
			} else {
				// Any status above start, such as complete or reward taken, sets questPass, which
				// makes isComplete and passLevel return true at once.
				if (questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) && (int)questData[SBaseUser.FIELD_VIRAL_STATUS] > SBaseUser.FIELD_VIRAL_STATUS_START) {
					questPass = true;
				}
			}
		}

		public void passEnterInGroup() {
			enterInGroup(1);
		}
		public void enterInGroup(int flag) {
		}

		public void postOnWall(int postId) {
			Debug.Log("SViralQuestLocation  postOnWall > ");
			// postId 1 stores true and any other value stores false. The change is saved
			// immediately.
			questData[SBaseUser.FIELD_VIRAL_WALL_POST] = (postId == 1);
			LocalServer.instance.user.setViralQuest(convertToClientView(questData));
		}

		public JsonData getData() {
			JsonData clientData = new JsonData();
			clientData.SetJsonType(JsonType.Object);

			// Called for its side effects: it fills default fields and may switch the status to
			// complete before the fields are read below.
			isComplete();
			if (questData != null && questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) && (int)questData[SBaseUser.FIELD_VIRAL_STATUS] == SBaseUser.FIELD_VIRAL_STATUS_REWARD_GET) {
				// clientData now refers to the same object as questData, so setting "s" also
				// changes questData in memory.
				clientData = questData;
				clientData["s"] = 1;
				return clientData;
			}
			if (questData != null) {
				clientData["g"] = 1;
				clientData["w"] = bool.Parse(questData[SBaseUser.FIELD_VIRAL_WALL_POST].ToString());
				clientData["i"] = new JsonData();
				clientData["i"]["m"] = MAX_NEED_FRIENDS;
				clientData["i"]["h"] = questData[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS];
				clientData["l"] = new JsonData();
				clientData["l"]["m"] = MAX_NEED_LEVELS;
				// h is the number of recorded levels, not the list itself.
				clientData["l"]["h"] = questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Count;
				clientData["s"] = (int)questData[SBaseUser.FIELD_VIRAL_STATUS];
				if (questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) && (int)questData[SBaseUser.FIELD_VIRAL_STATUS] == SBaseUser.FIELD_VIRAL_STATUS_COMPLETE) {
					clientData["r"] = getReward();
				}
			}
			if (clientData != null && clientData.Count > 0) {
				return clientData;
			}
			return null;
		}

		public string getReward() {
			// Builds single-quoted JSON-like text: "{ 'money': 10}".
			return "{ '" + REWARD_MONEY + "': 10}";
		}


		public bool isComplete() {
			if (questPass) {
				return true;
			}
			if (questData != null && !questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS)) {
				initFields();
				LocalServer.instance.user.setViralQuest(convertToClientView(questData));
			}

			if (questData != null) {
				int connectFlag = 0;
				// Group connect may be a bool (initFields defaults it to false) or an int. Both
				// are reduced to 0 or 1.
				if (questData[SBaseUser.FIELD_VIRAL_GROUP_CONNECT].IsBoolean) {
					connectFlag = (bool)questData[SBaseUser.FIELD_VIRAL_GROUP_CONNECT] ? 1 : 0;
				} else {
					connectFlag = (int)questData[SBaseUser.FIELD_VIRAL_GROUP_CONNECT];
				}

				// Only a quest at start status is promoted. It needs connectFlag 1, the wall post
				// true, at least 3 invites and at least 15 levels. For example, 2 invites keep the
				// quest at start.
				if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) || (int)questData[SBaseUser.FIELD_VIRAL_STATUS] == SBaseUser.FIELD_VIRAL_STATUS_START) {
					if (connectFlag == 1 &&
						bool.Parse(questData[SBaseUser.FIELD_VIRAL_WALL_POST].ToString()) == true &&
						(int)questData[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS] >= MAX_NEED_FRIENDS &&
						questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Count >= MAX_NEED_LEVELS) {
						questData[SBaseUser.FIELD_VIRAL_STATUS_TIME] = app.Game.instance.serverTime;
						questData[SBaseUser.FIELD_VIRAL_STATUS] = SBaseUser.FIELD_VIRAL_STATUS_COMPLETE;
						LocalServer.instance.user.setViralQuest(convertToClientView(questData));
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds only the fields that are missing, so existing values survive. The defaults are
		/// start status, the current server time, false flags, zero invites and an empty level
		/// array.
		/// </summary>
		public void initFields() {
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS_TIME)) {
				questData[SBaseUser.FIELD_VIRAL_STATUS_TIME] = app.Game.instance.serverTime;
			}
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS)) {
				questData[SBaseUser.FIELD_VIRAL_STATUS] = SBaseUser.FIELD_VIRAL_STATUS_START;
			}
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_GROUP_CONNECT)) {
				questData[SBaseUser.FIELD_VIRAL_GROUP_CONNECT] = false;
			}
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_WALL_POST)) {
				questData[SBaseUser.FIELD_VIRAL_WALL_POST] = false;
			}
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_INVITE_FRIENDS)) {
				questData[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS] = 0;
			}
			if (!questData.hasOwnProperty(SBaseUser.FIELD_VIRAL_LEVEL_PASS)) {
				questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS] = new JsonData();
				questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS].SetJsonType(JsonType.Array);
			}
		}

		public void checkLastPassLevel() {
			lastPassLevel = levelIsAccess();
		}

		/// <summary>
		/// Returns true when the quest has already passed or the level has been handled. Returns
		/// false only when the level gate from levelIsAccess fails.
		/// </summary>
		public bool passLevel(int levelId, int lastOpenLevel) {
			if (questPass) {
				return true;
			}

			// Once levelIsAccess has cached a level, the lastOpenLevel argument no longer affects
			// the result.
			if (levelIsAccess(lastOpenLevel) == -1) {
				return false;
			}

			if (questData.hasOwnProperty("l")) {
				int lCount = questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Count;
				bool wasWrite = false;
				foreach(var l in questData[SBaseUser.FIELD_VIRAL_LEVEL_PASS]) {
					// Entries are compared through their string form, so numeric and string
					// entries with the same id both match.
					if (int.Parse(l.ToString()) == levelId) {
						wasWrite = true;
						break;
					}
				}
				// A duplicate id, or an id beyond the cap, is not added, but the user record is
				// still saved below.
				if (lCount < MAX_NEED_LEVELS && !wasWrite) {
					questData["l"].Add(levelId);
				}
			} else {
				// The first recorded level creates the array.
				questData["l"] = new JsonData();
				questData["l"].SetJsonType(JsonType.Array);
				questData["l"].Add(levelId);
			}
			LocalServer.instance.user.setViralQuest(convertToClientView(questData));
			return true;
		}

		/// <summary>
		/// Each server field that is present produces its client key. g becomes true whenever the
		/// connect field exists, whatever its value. For reward-taken status, the input object
		/// itself is returned with s set to 1.
		/// </summary>
		private JsonData convertToClientView(JsonData jsonData) {
			JsonData data = new JsonData();
			data.SetJsonType(JsonType.Object);

			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) && (int)jsonData[SBaseUser.FIELD_VIRAL_STATUS] == SBaseUser.FIELD_VIRAL_STATUS_REWARD_GET) {
				data = jsonData;
				data["s"] = 1;
				return data;
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_GROUP_CONNECT)) {
				data["g"] = true;
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_WALL_POST)) {
				data["w"] = bool.Parse(jsonData[SBaseUser.FIELD_VIRAL_WALL_POST].ToString());
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_INVITE_FRIENDS)) {
				data["i"] = new JsonData();
				data["i"]["m"] = MAX_NEED_FRIENDS;
				data["i"]["h"] = jsonData[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS];
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_LEVEL_PASS)) {
				data["l"] = new JsonData();
				data["l"]["m"] = MAX_NEED_LEVELS;
				data["l"]["h"] = jsonData[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Count;
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS)) {
				data["s"] = (int)jsonData[SBaseUser.FIELD_VIRAL_STATUS];
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS) && (int)jsonData[SBaseUser.FIELD_VIRAL_STATUS] == SBaseUser.FIELD_VIRAL_STATUS_COMPLETE) {
				data["r"] = getReward();
			}

			return data;
		}

		/// <summary>
		/// The level list is rebuilt from local progress instead of being copied: it runs from
		/// SHOW_AFTER_LEVEL up to progress and is capped at MAX_NEED_LEVELS. For example, progress
		/// 20 gives 17..20 (four entries), progress 40 gives 17..31, and progress below 17 gives an
		/// empty array.
		/// </summary>
		private JsonData convertToServerView(JsonData jsonData) {
			JsonData data = new JsonData();
			data.SetJsonType(JsonType.Object);

			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_GROUP_CONNECT)) {
				// If the key is present, "g" is set to 1 regardless of the stored value.
				data["g"] = 1;
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_WALL_POST)) {
				if (jsonData[SBaseUser.FIELD_VIRAL_WALL_POST].IsBoolean) {
					data["w"] = (bool)jsonData[SBaseUser.FIELD_VIRAL_WALL_POST];
				} else {
					// A wall-post value that is not a bool is parsed as an int, and only 1 becomes
					// true.
					data["w"] = (int.Parse(jsonData[SBaseUser.FIELD_VIRAL_WALL_POST].ToString()) == 1);
				}
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_INVITE_FRIENDS)) {
				// Takes the "h" count from the client's nested invite object.
				data[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS] = (int)jsonData[SBaseUser.FIELD_VIRAL_INVITE_FRIENDS]["h"];
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_LEVEL_PASS)) {
				data[SBaseUser.FIELD_VIRAL_LEVEL_PASS] = new JsonData();
				data[SBaseUser.FIELD_VIRAL_LEVEL_PASS].SetJsonType(JsonType.Array);
				int progress = int.Parse(LocalDataManager.getDataByKey("p", "c").ToString());
				for (int i = SHOW_AFTER_LEVEL; i <= progress; i++) {
					int lCount = data[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Count;
					if (lCount < MAX_NEED_LEVELS) {
						data[SBaseUser.FIELD_VIRAL_LEVEL_PASS].Add(i);
					} else {
						break;
					};
				}
			}
			if (jsonData.hasOwnProperty(SBaseUser.FIELD_VIRAL_STATUS)) {
				data["s"] = (int)jsonData[SBaseUser.FIELD_VIRAL_STATUS];
			}
			return data;
		}

		/// <summary>
		/// Returns the cached level, or -1 when the given or progress-derived last level is below
		/// SHOW_AFTER_LEVEL. For example, 12 returns -1 and caches nothing. 20 caches 20, and later
		/// calls return 20 whatever argument is passed.
		/// </summary>
		public int levelIsAccess(int lastOpenLevel = -1) {
			if (lastPassLevel == -1) {
				if (lastOpenLevel == -1) {
					lastOpenLevel = LocalServer.instance.progress.getLastLevel();
				}
				if (lastOpenLevel < SHOW_AFTER_LEVEL) return -1;
				lastPassLevel = lastOpenLevel;
			}
			return lastPassLevel;
		}
	}
}
