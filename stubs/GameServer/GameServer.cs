// Stands in for the remote game server: a small HTTP server on 127.0.0.1 that answers the requests
// the client sends over the network, in the shapes the client reads, and keeps a record of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServerStandIn
{
    /// <summary>
    ///     One request the server got: path (without the query), headers, and the fields of the
    ///     query and of an urlencoded body.
    /// </summary>
    public class ReceivedRequest
    {
        public string method;
        public string path;
        public Dictionary<string, string> headers;
        public Dictionary<string, string> form;
        public byte[] body;
    }

    /// <summary>
    ///     The game server on loopback, on a free port. Replies use the envelope {"response":{...}};
    ///     a refusal is {"errorCode":N}. The flash vars it issues point REQUEST_URL, STAT_URL and
    ///     URL_FOR_LOGGING at itself. A /mo/p signed with the player's active session keeps it (the
    ///     same device fetching its flash vars again); any other /mo/p starts a new session, and a
    ///     request signed with an older session of the same auth key is refused with 112. Under
    ///     /stat/ it serves the updatable data files from the data folder given at start, and the settings
    ///     file with its own log and install addresses and the registered testers.
    /// </summary>
    public class GameServer : IDisposable
    {
        public const string FIELD_AUTH_KEY = "auth_key";
        public const string FIELD_SESSION = "session";
        public const string FIELD_SOCIAL_USER_ID = "uid";

        public const string STAT_PATH = "/stat/";
        public const string LOGS_PATH = "/mo/lo";
        public const string INSTALLS_PATH = "/mo/in";
        public const string SETTINGS_FILE = "settings.json";

        public const int ERROR_OTHER_SESSION = 112;
        public const int MAX_ASK_PREMIUM_ITEMS = 5;

        /// <summary>The fields of a granted reward ("d") for the reward item ids that are no items.</summary>
        private static readonly Dictionary<string, string> REWARD_FIELDS = new Dictionary<string, string>
        {
            { "gold", "g" }, { "money", "m" }, { "900", "k" }, { "999", "e" }
        };

        private readonly HttpListener _listener;
        private readonly Thread _thread;
        private readonly string _dataFolder;
        private readonly object _lock = new object();

        private readonly List<ReceivedRequest> _received = new List<ReceivedRequest>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, JsonData> _progress = new Dictionary<string, JsonData>();
        private readonly Dictionary<string, int> _premiumAsks = new Dictionary<string, int>();
        private readonly List<string> _testers = new List<string>();
        private int _nextUserId = 1001;
        private string _validationStatus = "0";
        private string _nextSyncUserData;
        private string _activeClientVersion = "0.0.0";

        public string baseUrl { get; private set; }

        private GameServer(int port, string dataFolder)
        {
            _dataFolder = dataFolder;
            baseUrl = "http://127.0.0.1:" + port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(baseUrl + "/");
            _listener.Start();
            _thread = new Thread(serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        /// <summary>
        /// Starts a server on a free port; dataFolder holds the updatable data files it serves
        /// (src/Resources), or null for none.
        /// </summary>
        public static GameServer start(string dataFolder = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new GameServer(port, dataFolder);
        }

        public void stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
                _listener.Close();
                _thread.Join(5000);
            }
        }

        public void Dispose()
        {
            stop();
        }

        #region what tests read and set

        /// <summary>
        /// A copy of every request so far, oldest first.
        /// </summary>
        public List<ReceivedRequest> received
        {
            get
            {
                lock (_lock)
                {
                    return new List<ReceivedRequest>(_received);
                }
            }
        }

        public List<ReceivedRequest> receivedAt(string path)
        {
            return received.Where(r => r.path == path).ToList();
        }

        /// <summary>
        /// The status /mo/vp answers a purchase with: "1" valid, "0" not valid (the default), "2"
        /// closed, anything else an error.
        /// </summary>
        public void setValidationReply(string status)
        {
            lock (_lock)
            {
                _validationStatus = status;
            }
        }

        /// <summary>
        /// The ACTIVE_CLIENT_VERSION the flash vars issued from now on carry ("0.0.0" by default).
        /// </summary>
        public void setActiveClientVersion(string version)
        {
            lock (_lock)
            {
                _activeClientVersion = version;
            }
        }

        /// <summary>
        /// Flash vars of a player, as /mo/p issues them (a new session included), without the
        /// envelope: {"init":{...}}. userId "" makes a new player. The start and the tests seed the
        /// client's flash vars with it, so a run talks to this server.
        /// </summary>
        public string issueFlashVars(string userId = "", string socialUserId = "")
        {
            lock (_lock)
            {
                return flashVars(userId, socialUserId).ToJson();
            }
        }

        /// <summary>
        /// The same player signs in somewhere else: a new session of authKey becomes the active
        /// one, and is returned.
        /// </summary>
        public string openOtherSession(string authKey)
        {
            lock (_lock)
            {
                var session = newSession();
                _sessions[authKey] = session;
                return session;
            }
        }

        /// <summary>
        /// The server's copy of the player changed elsewhere: the next /mo/s answers with this user
        /// data ("ud", a JSON object) instead of {}.
        /// </summary>
        public void setUserDataForNextSync(string userDataJson)
        {
            lock (_lock)
            {
                _nextSyncUserData = userDataJson;
            }
        }

        /// <summary>
        /// The progress last merged for a player (by social id, or by auth key when the player has
        /// none); null before the first merge.
        /// </summary>
        public string progressOf(string playerId)
        {
            lock (_lock)
            {
                JsonData progress;
                return _progress.TryGetValue(playerId, out progress) ? progress.ToJson() : null;
            }
        }

        /// <summary>
        /// Stores the progress of a player of the given social id, as a merge of that player does;
        /// /f/p reports it to the player's friends.
        /// </summary>
        public void setProgress(string socialUserId, string progressJson)
        {
            lock (_lock)
            {
                _progress[socialUserId] = JsonMapper.ToObject(progressJson);
            }
        }

        #endregion

        private void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e);
                    try
                    {
                        reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void answer(HttpListenerContext context)
        {
            var request = read(context.Request);
            string path = request.path;
            lock (_lock)
            {
                _received.Add(request);

                if (path.StartsWith(STAT_PATH))
                {
                    byte[] file = dataFile(path.Substring(STAT_PATH.Length));
                    if (file == null)
                    {
                        reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("no file " + path));
                    }
                    else
                    {
                        reply(context, 200, "application/octet-stream", file);
                    }
                    return;
                }

                JsonData response = respond(request);
                if (response == null)
                {
                    reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("unknown request " + path));
                    return;
                }
                reply(context, 200, "application/json", Encoding.UTF8.GetBytes(response.ToJson()));
            }
        }

        /// <summary>
        /// The reply to one request, envelope included; null for an unknown path.
        /// </summary>
        private JsonData respond(ReceivedRequest request)
        {
            var form = request.form;
            string authKey = field(form, FIELD_AUTH_KEY);
            string session;
            if (request.path != "/mo/p" && authKey.Length > 0 && _sessions.TryGetValue(authKey, out session)
                && session != field(form, FIELD_SESSION))
            {
                var refusal = new JsonData();
                refusal["errorCode"] = ERROR_OTHER_SESSION;
                return refusal;
            }

            JsonData result = obj();
            switch (request.path)
            {
                case "/mo/p":
                    result = flashVars(field(form, "u"), field(form, FIELD_SOCIAL_USER_ID), field(form, FIELD_SESSION));
                    break;
                case "/mo/s":
                    _progress[player(form)] = JsonMapper.ToObject(field(form, "p"));
                    if (_nextSyncUserData != null)
                    {
                        result["ud"] = JsonMapper.ToObject(_nextSyncUserData);
                        _nextSyncUserData = null;
                    }
                    break;
                case "/mo/vp":
                    // {t:0} is a ping; any other t a purchase to validate.
                    bool ping = field(form, "t") == "0";
                    result["status"] = ping ? "1" : _validationStatus;
                    if (!ping && _validationStatus != "1")
                    {
                        result["message"] = "not valid";
                    }
                    break;
                case "/mo/t":
                    result["HTTP_SERVER_UNIXTIME"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    break;
                case "/mo/di":
                    string tester = field(form, "i");
                    if (tester.Length > 0 && !_testers.Contains(tester))
                    {
                        _testers.Add(tester);
                    }
                    result["status"] = 1;
                    break;
                case "/mo/r":
                    // No resources were granted to the player.
                    break;
                case "/f/p":
                    result["f"] = friends(field(form, "i"));
                    break;
                case "/i/s":
                    string asker = player(form);
                    int asked;
                    _premiumAsks.TryGetValue(asker, out asked);
                    asked += field(form, "i").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length;
                    _premiumAsks[asker] = asked;
                    result["status"] = 1;
                    result["mai"] = MAX_ASK_PREMIUM_ITEMS;
                    result["ai"] = asked;
                    break;
                case "/l/g":
                    // The lottery draws the plain factor: the bank is not multiplied.
                    var bank = obj();
                    bank["c"] = 1.0;
                    bank["at"] = 0;
                    result["bk"] = bank;
                    break;
                case "/t/r":
                    result["d"] = tournamentReward(field(form, "i"));
                    break;
                case "/b/c":
                    var bonus = obj();
                    bonus["c"] = 1;
                    result["bw"] = bonus;
                    break;
                case LOGS_PATH:
                case INSTALLS_PATH:
                case "/mo/l":
                case "/mo/v":
                case "/d/r":
                case "/f/i":
                case "/f/r":
                case "/p/d":
                case "/p/b":
                case "/g/s":
                case "/g/r":
                case "/u/s":
                case "/u/r":
                case "/u/t":
                case "/p/s":
                case "/p/r":
                case "/p/k":
                case "/p/i":
                case "/i/r":
                case "/i/k":
                case "/i/i":
                case "/m/r":
                case "/l/a":
                case "/v/p":
                case "/v/c":
                case "/t/a":
                case "/b/g":
                case "/s/b":
                case "/s/g":
                    result["status"] = 1;
                    break;
                default:
                    return null;
            }

            var envelope = new JsonData();
            envelope["response"] = result;
            return envelope;
        }

        /// <summary>
        /// {"init":{...}} for the player userId ("" makes a new one), with the active session if
        /// signedSession is it, else a new active session.
        /// </summary>
        private JsonData flashVars(string userId, string socialUserId, string signedSession = "")
        {
            if (userId.Length == 0)
            {
                userId = (_nextUserId++).ToString();
            }
            string authKey = "key-" + userId;
            string session;
            if (!_sessions.TryGetValue(authKey, out session) || session != signedSession)
            {
                session = newSession();
                _sessions[authKey] = session;
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            var init = new JsonData();
            init["REQUEST_URL"] = baseUrl;
            init["STAT_URL"] = baseUrl + STAT_PATH;
            init["URL_FOR_LOGGING"] = baseUrl + LOGS_PATH;
            init["URL_FOR_INSTALLS_DATA_RECEIVE"] = baseUrl + INSTALLS_PATH;
            init["USER_ID"] = userId;
            init["SOCIAL_USER_ID"] = socialUserId;
            init["AUTH_KEY"] = authKey;
            init["SESSION"] = session;
            init["SOCIAL_NETWORK"] = "FB";
            init["ACTIVE_CLIENT_VERSION"] = _activeClientVersion;
            init["VERSION_OFFERS"] = "1.0.0";
            init["SECONDS_TO_MARGE_PROGRESS"] = 30;
            init["MERGE_AFTER_LVL_END"] = 1;
            init["HTTP_SERVER_UNIXTIME"] = now;
            init["CURRENT_TIMESTAMP"] = now;
            init["GROUP_LINK"] = baseUrl + "/group";

            var flashVars = new JsonData();
            flashVars["init"] = init;
            return flashVars;
        }

        /// <summary>
        /// {"&lt;socialId&gt;": {"m":[...],"c":n,"bm":{...}}} for each asked id whose player has
        /// merged progress; the others do not play.
        /// </summary>
        private JsonData friends(string ids)
        {
            var result = obj();
            foreach (var id in ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                JsonData progress;
                if (!_progress.TryGetValue(id, out progress))
                {
                    continue;
                }
                JsonData levels = progress.IsObject && progress.ContainsKey("p") ? progress["p"] : progress;
                var friend = obj();
                friend["m"] = levels.IsObject && levels.ContainsKey("m") ? levels["m"] : array();
                friend["c"] = levels.IsObject && levels.ContainsKey("c") ? levels["c"] : new JsonData(0);
                friend["bm"] = levels.IsObject && levels.ContainsKey("bm") ? levels["bm"] : obj();
                result[id] = friend;
            }
            return result;
        }

        /// <summary>
        /// What the reward of this id in the served tour.xml grants, as the client adds it:
        /// {"g":gold,"m":money,"k":keys (item 900),"e":energy (item 999),"i":{"&lt;item&gt;":{"c":n}}}.
        /// </summary>
        private JsonData tournamentReward(string id)
        {
            var granted = obj();
            var tour = new System.Xml.XmlDocument();
            tour.LoadXml(Encoding.UTF8.GetString(dataFile("tour.xml")));
            foreach (System.Xml.XmlElement reward in tour.DocumentElement.SelectNodes("reward"))
            {
                if (reward.GetAttribute("id") != id)
                {
                    continue;
                }
                foreach (System.Xml.XmlElement item in reward.SelectNodes("item"))
                {
                    string itemId = item.GetAttribute("id");
                    int count = int.Parse(item.GetAttribute("count"));
                    string name;
                    if (REWARD_FIELDS.TryGetValue(itemId, out name))
                    {
                        granted[name] = count;
                        continue;
                    }
                    if (!granted.ContainsKey("i"))
                    {
                        granted["i"] = obj();
                    }
                    granted["i"][itemId] = obj();
                    granted["i"][itemId]["c"] = count;
                }
            }
            return granted;
        }

        /// <summary>
        /// settings.json is made here, with this server's addresses; the other files come from the
        /// data folder.
        /// </summary>
        private byte[] dataFile(string name)
        {
            if (name == SETTINGS_FILE)
            {
                var settings = new JsonData();
                settings["logsUrl"] = baseUrl + LOGS_PATH;
                settings["installsUrl"] = baseUrl + INSTALLS_PATH;
                settings["testerAccounts"] = array();
                foreach (var tester in _testers)
                {
                    settings["testerAccounts"].Add(tester);
                }
                return Encoding.UTF8.GetBytes(settings.ToJson());
            }

            if (_dataFolder == null)
            {
                return null;
            }
            string file = Path.Combine(_dataFolder, name);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        private static string player(Dictionary<string, string> form)
        {
            string socialUserId = field(form, FIELD_SOCIAL_USER_ID);
            return socialUserId.Length > 0 ? socialUserId : field(form, FIELD_AUTH_KEY);
        }

        private static string newSession()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static string field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static JsonData obj()
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        private static JsonData array()
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Array);
            return data;
        }

        private static ReceivedRequest read(HttpListenerRequest request)
        {
            byte[] body;
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in request.Headers.AllKeys)
            {
                headers[name] = request.Headers[name];
            }

            var form = new Dictionary<string, string>();
            parseFields(request.Url.Query.TrimStart('?'), form);
            string contentType = request.ContentType ?? string.Empty;
            if (contentType.StartsWith("application/x-www-form-urlencoded"))
            {
                parseFields(Encoding.UTF8.GetString(body), form);
            }

            return new ReceivedRequest
            {
                method = request.HttpMethod,
                path = request.Url.AbsolutePath,
                headers = headers,
                form = form,
                body = body
            };
        }

        private static void parseFields(string text, Dictionary<string, string> form)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int at = pair.IndexOf('=');
                string name = at < 0 ? pair : pair.Substring(0, at);
                string value = at < 0 ? string.Empty : pair.Substring(at + 1);
                form[unescape(name)] = unescape(value);
            }
        }

        private static string unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static void reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
    }
}
