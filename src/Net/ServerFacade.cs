/*
 * Implements IServerFacade by packing each call's arguments into a dictionary of short field names
 * and choosing a destination from the prefix. request builds the dictionary and looks the prefix
 * up in the white list copied at construction. A listed prefix goes to remote, which refuses the
 * call when offline, adds the uid field and posts through IHTTPService. Any other prefix is
 * executed by ILocalServer with the prefix as its URL. Both paths end in complete, which unwraps
 * the reply for onSuccess.
 */
using System;
using System.Collections.Generic;
using Engine.Net;
using LitJson;
using Server;

namespace Net
{
    /// <summary>
    ///     Routes each request by its prefix: one in RequestPrefix's white list goes over HTTP to
    ///     requestUrl + prefix, any other is answered by the local server. The install report goes
    ///     to the installs address and the server time to requestUrl + SERVER_TIME. The auth key and
    ///     session travel with IHTTPService, which its owner inits.
    /// </summary>
    public class ServerFacade : IServerFacade
    {
        public const string SERVER_TIME = "/mo/t";
        /// <summary>
        /// Passed to onError by remote while setOnlineMode(false) is in effect. Requests answered
        /// by the local server never see it.
        /// </summary>
        public const string OFFLINE_ERROR = "offline";

        /// <summary>
        /// The user id of the social network, sent with every remote request.
        /// </summary>
        public const string FIELD_SOCIAL_USER_ID = "uid";

        /// <summary>
        /// Raised with the level id when a level is started (bonus levels too).
        /// </summary>
        public static event Action<int> OnLevenStart;

        /// <summary>
        /// Raised with the level id when a level (not a bonus level) is completed with a win.
        /// </summary>
        public static event Action<int> OnLevenComplete;

        private readonly IHTTPService _httpService;
        private readonly ILocalServer _localServer;
        /// <summary>
        /// Copied once from RequestPrefix's white list, so a prefix is remote exactly when it was
        /// listed at construction time.
        /// </summary>
        private readonly HashSet<string> _remotePrefixes;

        /// <summary>
        /// Stays empty until initialization, so remote requests sent earlier carry an empty uid.
        /// </summary>
        private string _socialUserId = string.Empty;
        /// <summary>
        /// Null until initialization. Concatenating null with a prefix yields the bare prefix, so
        /// remote requests made before then use the prefix alone as their address.
        /// </summary>
        private string _requestUrl;
        private readonly LogSupport.LogManager _logManager;
        /// <summary>
        /// Set only by updateUrls. Until then, sendInstall hands a null address to IHTTPService.
        /// </summary>
        private string _installsUrl;
        /// <summary>
        /// Starts online. Only remote reads this flag, so local requests run in either mode.
        /// </summary>
        private bool _online = true;

        public ServerFacade(IHTTPService httpService, ILocalServer localServer, LogSupport.LogManager logManager)
        {
            _httpService = httpService;
            _localServer = localServer;
            _logManager = logManager;
            _remotePrefixes = new HashSet<string>(RequestPrefix.getWhiteListCommands());
        }

        public void initialization(string socialUserId, string authKey, string requestUrl, string loggingUrl, string session)
        {
            // A null id is stored as empty, so remote always writes a string into the uid field.
            _socialUserId = socialUserId ?? string.Empty;
            _requestUrl = requestUrl;
            _logManager.setLogsUrl(loggingUrl);
        }

        public void updateUrls(string logsUrl, string installsUrl)
        {
            // A null logsUrl leaves the log manager's address unchanged. installsUrl is stored
            // unconditionally, so passing null clears the install address.
            if (logsUrl != null)
            {
                _logManager.setLogsUrl(logsUrl);
            }
            _installsUrl = installsUrl;
        }

        public void setOnlineMode(bool online)
        {
            // remote reads this at each call, so the change affects only requests made afterwards.
            _online = online;
        }

        #region local game requests

        public void authorize(Action<object> onSuccess, Action<string> onError, string userId)
        {
            // The user id goes in u. If the prefix is white-listed, it also goes in the uid field
            // that remote adds.
            request(RequestPrefix.AUTORIZE, onSuccess, onError, "u", userId);
        }

        public void levelStart(Action<object> onSuccess, Action<string> onError, string levelId, string itemIds, bool isBonus, string gameGuid)
        {
            // Fires before the request is made. int.Parse throws on a null or non-numeric levelId,
            // so such a call sends nothing.
            if (OnLevenStart != null)
            {
                OnLevenStart(int.Parse(levelId));
            }

            if (isBonus)
            {
                request(RequestPrefix.BONUS_LEVEL_START, onSuccess, onError, "l", levelId, "i", itemIds);
            }
            else
            {
                // Here g is the game guid, whereas levelComplete uses g for gold.
                request(RequestPrefix.LEVEL_START, onSuccess, onError, "l", levelId, "i", itemIds, "g", gameGuid);
            }
        }

        /// <summary>
        /// won is sent as s (1 or 0), the tournament count as h and the lottery fish as f.
        /// </summary>
        public void levelComplete(Action<object> onSuccess, Action<string> onError, string levelId, int gold, bool won, string tasks,
            bool isBonus, string keys, int tournamentCount, int lotteryFish)
        {
            if (isBonus)
            {
                // A null tasks becomes an empty string on this path only. Example: won = true and
                // gold = 30 give the fields {l, g: 30, t, s: 1}.
                request(RequestPrefix.BONUS_LEVEL_COMPLETE, onSuccess, onError, "l", levelId, "g", gold, "t", tasks ?? string.Empty,
                    "s", won ? 1 : 0);
            }
            else
            {
                // tasks and keys are sent exactly as given, null included.
                request(RequestPrefix.LEVEL_COMPLETE, onSuccess, onError, "l", levelId, "g", gold, "t", tasks, "a", keys,
                    "s", won ? 1 : 0, "h", tournamentCount, "f", lotteryFish);
                // Raised right after the request is handed off, without waiting for its reply, so
                // it fires whatever the outcome. Because int.Parse runs after sending, a
                // non-numeric levelId throws only once the request is already out.
                if (won && OnLevenComplete != null)
                {
                    OnLevenComplete(int.Parse(levelId));
                }
            }
        }

        /// <summary>
        /// use: the item is used at once (u = 1), so it is not put into the inventory.
        /// </summary>
        public void itemsBuy(Action<object> onSuccess, Action<string> onError, string itemId, bool use = false)
        {
            request(RequestPrefix.ITEMS_BUY, onSuccess, onError, "i", itemId, "u", use ? 1 : 0);
        }

        public void itemsUse(Action<object> onSuccess, Action<string> onError, string itemId)
        {
            request(RequestPrefix.ITEMS_USE, onSuccess, onError, "i", itemId);
        }

        public void saveOpenedInterface(Action<object> onSuccess, Action<string> onError, string itemId)
        {
            request(RequestPrefix.SAVE_FAKE_OPENING, onSuccess, onError, "i", itemId);
        }

        public void postOpen(Action<object> onSuccess, Action<string> onError, int postId)
        {
            request(RequestPrefix.POST_OPEN, onSuccess, onError, "i", postId);
        }

        public void getChestReward(Action<object> onSuccess, Action<string> onError, int chestId)
        {
            request(RequestPrefix.GET_CHEST_REWARD, onSuccess, onError, "i", chestId);
        }

        public void getChiefReward(Action<object> onSuccess, Action<string> onError, int chiefId)
        {
            request(RequestPrefix.GET_CHIEF_REWARD, onSuccess, onError, "i", chiefId);
        }

        public void getTournamentReward(Action<object> onSuccess, Action<string> onError, int rewardId)
        {
            request(RequestPrefix.GET_TOURNAMENT_REWARD, onSuccess, onError, "i", rewardId);
        }

        public void taskRewardGive(Action<object> onSuccess, Action<string> onError, int mapId, int taskId)
        {
            request(RequestPrefix.TASK_REWARD_GIVE, onSuccess, onError, "i", mapId, "t", taskId);
        }

        public void dailyBonus(Action<object> onSuccess, Action<string> onError)
        {
            // Sends no fields of its own; a remote route still adds uid.
            request(RequestPrefix.DAILY_BONUS, onSuccess, onError);
        }

        public void updateProductsTimer(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.UPDATE_PRODUCTS_TIMER, onSuccess, onError);
        }

        public void tutorialUpdate(Action<object> onSuccess, Action<string> onError, string tutorial)
        {
            request(RequestPrefix.TUTORIAL_UPDATE, onSuccess, onError, "t", tutorial);
        }

        #endregion

        #region remote requests

        /// <summary>
        /// oneTimeOffersIds is sent as JSON.
        /// </summary>
        public void flashvarsGet(Action<object> onSuccess, Action<string> onError, string userId, object oneTimeOffersIds)
        {
            // toJson keeps a string as it is and turns null into an empty string, so o is never
            // null.
            request(RequestPrefix.GET_FLASHVARS, onSuccess, onError, "u", userId, "o", toJson(oneTimeOffersIds));
        }

        /// <summary>
        /// The progress is sent as JSON in p, with the last level in l and the debug mode in d.
        /// </summary>
        public void syncProgress(Action<object> onSuccess, Action<string> onError, object progress, string lastLevelId, int debugMode)
        {
            // Example: an int[] {3, 5} as progress is sent as "[3,5]" in p, and a JsonData is
            // serialized with its own ToJson.
            request(RequestPrefix.SYNC_PROGRESS, onSuccess, onError, "p", toJson(progress), "l", lastLevelId, "d", debugMode);
        }

        public void friendsGet(Action<object> onSuccess, Action<string> onError, string friendIds)
        {
            request(RequestPrefix.FRIENDS_GET, onSuccess, onError, "i", friendIds);
        }

        public void sendUserNameAndAvatar(Action<object> onSuccess, Action<string> onError, string name, string avatarUrl)
        {
            request(RequestPrefix.SEND_NAME_AVATAR, onSuccess, onError, "n", name, "a", avatarUrl);
        }

        public void sendBirthday(Action<object> onSuccess, Action<string> onError, string birthday)
        {
            request(RequestPrefix.SEND_BIRTHDAY, onSuccess, onError, "b", birthday);
        }

        public void sendGift(Action<object> onSuccess, Action<string> onError, string gifts)
        {
            request(RequestPrefix.GIFT_SEND, onSuccess, onError, "g", gifts);
        }

        public void giftGet(Action<object> onSuccess, Action<string> onError, string key, bool accept)
        {
            request(RequestPrefix.GIFT_GIVE, onSuccess, onError, "k", key, "a", accept ? 1 : 0);
        }

        public void unlockSend(Action<object> onSuccess, Action<string> onError, string friendIds)
        {
            request(RequestPrefix.UNLOCK_SEND, onSuccess, onError, "i", friendIds);
        }

        public void unlockRequest(Action<object> onSuccess, Action<string> onError, string friendId, bool accept)
        {
            request(RequestPrefix.UNLOCK_REQUEST, onSuccess, onError, "i", friendId, "a", accept ? 1 : 0);
        }

        public void unlockAccept(Action<object> onSuccess, Action<string> onError, string friendId)
        {
            request(RequestPrefix.UNLOCK_ACCEPT, onSuccess, onError, "i", friendId);
        }

        public void energySend(Action<object> onSuccess, Action<string> onError, string friendIds)
        {
            request(RequestPrefix.ENERGY_REQUEST, onSuccess, onError, "i", friendIds);
        }

        public void energyRequest(Action<object> onSuccess, Action<string> onError, string friendId, bool accept)
        {
            request(RequestPrefix.ENERGY_RESPOND, onSuccess, onError, "i", friendId, "a", accept ? 1 : 0);
        }

        public void energyAccept(Action<object> onSuccess, Action<string> onError, string friendId)
        {
            request(RequestPrefix.ENERGY_ACCEPT, onSuccess, onError, "i", friendId);
        }

        public void energyRequestShown(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.ENERGY_REQUEST_SHOWN, onSuccess, onError);
        }

        public void premiumRequest(Action<object> onSuccess, Action<string> onError, string friendIds, string itemId)
        {
            request(RequestPrefix.PREMIUM_REQUEST, onSuccess, onError, "i", friendIds, "t", itemId);
        }

        public void premiumSend(Action<object> onSuccess, Action<string> onError, string friendId, int accept)
        {
            // accept is an int here and is sent unconverted, unlike the bool flags that become 1
            // or 0.
            request(RequestPrefix.PREMIUM_RESPOND, onSuccess, onError, "i", friendId, "a", accept);
        }

        public void premiumAccept(Action<object> onSuccess, Action<string> onError, string friendId)
        {
            request(RequestPrefix.PREMIUM_ACCEPT, onSuccess, onError, "i", friendId);
        }

        public void premiumRequestShown(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.PREMIUM_REQUEST_SHOWN, onSuccess, onError);
        }

        public void notifyMessageShown(Action<object> onSuccess, Action<string> onError, string messageId)
        {
            request(RequestPrefix.NOTIFY_MESSAGE_SHOWN, onSuccess, onError, "i", messageId);
        }

        public void useLotteryTicket(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.USE_LOTTERY_TICKET, onSuccess, onError);
        }

        public void exchangeLotteryFish(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.EXCHANGE_LOTTERY_FISH, onSuccess, onError);
        }

        public void askResources(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.ASK_RESOURCES, onSuccess, onError);
        }

        public void getNPayBonusState(Action<object> onSuccess, Action<string> onError)
        {
            request(RequestPrefix.GET_N_PAY_BONUS, onSuccess, onError);
        }

        public void registerTester(Action<object> onSuccess, Action<string> onError, string advertisingId)
        {
            request(RequestPrefix.REGISTER_TESTER, onSuccess, onError, "i", advertisingId);
        }

        public void sendInstall(Action<object> onSuccess, Action<string> onError, Dictionary<string, string> data)
        {
            // Copied into an object-valued dictionary because remote takes Dictionary<string,
            // object>. The copy also keeps the uid that remote adds out of the caller's
            // dictionary. A null data throws in the loop.
            var fields = new Dictionary<string, object>();
            foreach (var pair in data)
            {
                fields[pair.Key] = pair.Value;
            }
            // Skips the white list and goes straight to remote, so it still fails with "offline"
            // when offline mode is on.
            remote(_installsUrl, fields, onSuccess, onError);
        }

        public void serverTimeUpdate(string userId, Action<object> onSuccess, Action<string> onError)
        {
            // Also skips the white list. The user id is sent as i next to the uid field.
            remote(_requestUrl + SERVER_TIME, new Dictionary<string, object> { { "i", userId } }, onSuccess, onError);
        }

        #endregion

        /// <summary>
        /// keyValues: alternating field names and values, in the CLR types the executers read.
        /// </summary>
        private void request(string prefix, Action<object> onSuccess, Action<string> onError, params object[] keyValues)
        {
            // Example: ("i", 7, "u", 1) becomes {i: 7, u: 1}. Keys must be strings and their count
            // even, or the cast or keyValues[i + 1] throws. A repeated key keeps its last value.
            var data = new Dictionary<string, object>();
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                data[(string)keyValues[i]] = keyValues[i + 1];
            }

            // Routing depends only on the prefix, never on the fields or the online mode.
            if (_remotePrefixes.Contains(prefix))
            {
                remote(_requestUrl + prefix, data, onSuccess, onError);
                return;
            }

            // The local URL is the bare prefix. The reply is cast to string and parsed as JSON.
            // onError is not passed on, so this path answers only through onSuccess.
            _localServer.execute(new URLRequest { url = prefix, method = HttpMethod.POST, data = data },
                (reply, req) => complete(JsonMapper.ToObject((string)reply), onSuccess));
        }

        private void remote(string url, Dictionary<string, object> data, Action<object> onSuccess, Action<string> onError)
        {
            // Checked before uid is added, so an offline call leaves data untouched and sends
            // nothing.
            if (!_online)
            {
                if (onError != null)
                {
                    onError(OFFLINE_ERROR);
                }
                return;
            }

            // Overwrites any uid already in data, for example one passed among sendInstall's
            // fields.
            data[FIELD_SOCIAL_USER_ID] = _socialUserId;
            // onError goes to IHTTPService unchanged, and the success reply is cast to JsonData
            // before complete unwraps it.
            _httpService.send(url, data, reply => complete((JsonData)reply, onSuccess), onError);
        }

        /// <summary>
        /// Hands on the reply's "response" object, or the whole reply when it has none.
        /// </summary>
        private static void complete(JsonData reply, Action<object> onSuccess)
        {
            // With a null onSuccess the reply is dropped.
            if (onSuccess == null)
            {
                return;
            }
            // Example: {"response": {"gold": 5}} hands on {"gold": 5}, while {"gold": 5} or an
            // array is handed on whole.
            onSuccess(reply.IsObject && reply.ContainsKey("response") ? reply["response"] : reply);
        }

        private static string toJson(object value)
        {
            // Null becomes an empty string rather than the JSON null literal.
            if (value == null)
            {
                return string.Empty;
            }
            var json = value as JsonData;
            if (json != null)
            {
                return json.ToJson();
            }
            // A string is treated as already-encoded JSON and sent without quoting. Any other
            // object goes through JsonMapper, so a List<int> {1, 2} gives "[1,2]".
            return value as string ?? JsonMapper.ToJson(value);
        }
    }
}
