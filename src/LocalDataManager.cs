using System.Collections;
using System.Collections.Generic;
using LitJson;
using Server;
using UnityEngine;

/// <summary>
/// The player's data kept on the device, in PlayerPrefs:
/// AI_KEY holds the authorize reply {"response":{...}}, the player as the client reads it, which the
/// local server changes;
/// PROGRESS_KEY holds the same data in the server's tables ({"u":{...},"p":{...},"i":{"i":...},...}),
/// sent to the remote server by the progress merge;
/// FV_KEY holds the flash vars.
/// A key never written, or written empty, reads as its default from DefaultContants.
/// </summary>
public static class LocalDataManager
{
    public enum ResourseType
    {
        KEYS,
        MONEY,
        GOLD,
        ENERGY,
        ITEMS
    }

    public enum OperationType
    {
        ADD,
        DEC,
        SET,
        GET,
        USE
    }

    public const string AI_KEY = "AI_KEY";
    public const string FV_KEY = "FV_KEY";
    public const string PROGRESS_KEY = "PROGRESS_KEY";

    private const string RESPONSE = "response";

    /// <summary>
    /// The blocks of the player data whose fields are written one by one ("u" user, "p" map
    /// progress, "a" friend requests); any other key ("i", "t", "vq", ...) is one value, kept in
    /// the server's table of the same name.
    /// </summary>
    private static readonly string[] BLOCKS = { "u", "p", "a" };

    /// <summary>
    /// Set by every local change, cleared by the progress merge when it sends the progress.
    /// </summary>
    public static bool progressDataChanged { get; set; }

    public static string getPrefsData(string key)
    {
        string value = PlayerPrefs.GetString(key);
        return string.IsNullOrEmpty(value) ? defaultData(key) : value;
    }

    public static void updatePrefs(string key, JsonData data)
    {
        PlayerPrefs.SetString(key, data.ToJson());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the fields into a block of the player data (block "" for a top-level value such as
    /// "i" or "vq"), in both the client's and the server's form, and marks the progress changed.
    /// Example: ("u", "e", {e:40}) sets response.u.e and u.e.
    /// </summary>
    public static void asyncDataUpdate(string block, string key, Dictionary<string, object> fields)
    {
        JsonData ai = load(AI_KEY);
        JsonData progress = load(PROGRESS_KEY);
        foreach (KeyValuePair<string, object> field in fields)
        {
            JsonData value = toJsonData(field.Value);
            if (block == string.Empty)
            {
                ai[RESPONSE][field.Key] = value;
                table(progress, field.Key)[field.Key] = value;
            }
            else
            {
                table(ai[RESPONSE], block)[field.Key] = value;
                table(progress, block)[field.Key] = value;
            }
        }
        updatePrefs(AI_KEY, ai);
        updatePrefs(PROGRESS_KEY, progress);
        progressDataChanged = true;
    }

    /// <summary>
    /// A value of the client's player data: response[block][key], or response[key] for block "";
    /// null when absent.
    /// </summary>
    public static object getDataByKey(string block, string key)
    {
        JsonData data = load(AI_KEY)[RESPONSE];
        if (block != string.Empty)
        {
            data = utils.JsonDataAdapter.hasOwnProperty(data, block) ? data[block] : null;
        }
        return utils.JsonDataAdapter.hasOwnProperty(data, key) ? data[key] : null;
    }

    /// <summary>
    /// Each resource change goes to the console and to the "resLogs" log that support sends.
    /// </summary>
    public static void logResource(object value, ResourseType type, OperationType operation)
    {
        string line = string.Format("LocalDataManager :: {0} {1} {2}", operation, type, externalLib.Json.ToJson(value, false, false));
        Debug.Log(line);
        new LogSupport.Logger("resLogs").write(line);
    }

    /// <summary>
    /// The player data in the server's tables, as the progress merge sends it.
    /// </summary>
    public static object getProgress()
    {
        return load(PROGRESS_KEY);
    }

    /// <summary>
    /// Writes player data in the client's shape (a merge reply's "ud") into the server's tables.
    /// </summary>
    public static void updateProgress(JsonData data)
    {
        JsonData progress = load(PROGRESS_KEY);
        foreach (string key in ((IDictionary)data).Keys)
        {
            if (isBlock(key, data[key]))
            {
                foreach (string field in ((IDictionary)data[key]).Keys)
                {
                    table(progress, key)[field] = data[key][field];
                }
            }
            else
            {
                table(progress, key)[key] = data[key];
            }
        }
        updatePrefs(PROGRESS_KEY, progress);
    }

    /// <summary>
    /// Merges player data from the remote server into the client's data: the fields of the blocks
    /// one by one, other keys whole. With alsoProgress the server's tables take it too. The local
    /// server then reads the data again.
    /// </summary>
    public static void updateAi(JsonData data, bool alsoProgress)
    {
        JsonData ai = load(AI_KEY);
        foreach (string key in ((IDictionary)data).Keys)
        {
            if (isBlock(key, data[key]))
            {
                foreach (string field in ((IDictionary)data[key]).Keys)
                {
                    table(ai[RESPONSE], key)[field] = data[key][field];
                }
            }
            else
            {
                ai[RESPONSE][key] = data[key];
            }
        }
        updatePrefs(AI_KEY, ai);
        if (alsoProgress)
        {
            updateProgress(data);
        }
        reloadLocalServer();
    }

    /// <summary>
    /// Forgets the player data (another profile signs in); the flash vars stay, so the server
    /// addresses are kept.
    /// </summary>
    public static void reset()
    {
        PlayerPrefs.DeleteKey(AI_KEY);
        PlayerPrefs.DeleteKey(PROGRESS_KEY);
        PlayerPrefs.Save();
        progressDataChanged = false;
        reloadLocalServer();
    }

    /// <summary>
    /// The bought one-time offers (u.bo), an array of offer ids.
    /// </summary>
    public static JsonData getOneTimeOffersIds()
    {
        JsonData ids = (JsonData)getDataByKey("u", DefaultContants.TAG_BOUGHT_OFFERS);
        if (ids == null)
        {
            ids = new JsonData();
            ids.SetJsonType(JsonType.Array);
        }
        return ids;
    }

    private static string defaultData(string key)
    {
        switch (key)
        {
            case AI_KEY:
                return DefaultContants.DEFAULT_AI;
            case FV_KEY:
                return DefaultContants.DEFAULT_FLASHVARS;
            case PROGRESS_KEY:
                return DefaultContants.DEFAULT_PROGRESS;
            default:
                return null;
        }
    }

    private static JsonData load(string key)
    {
        return JsonMapper.ToObject(getPrefsData(key));
    }

    private static bool isBlock(string key, JsonData value)
    {
        return System.Array.IndexOf(BLOCKS, key) >= 0 && value != null && value.IsObject;
    }

    /// <summary>
    /// The object under name, made when missing or not an object.
    /// </summary>
    private static JsonData table(JsonData parent, string name)
    {
        if (!utils.JsonDataAdapter.hasOwnProperty(parent, name) || parent[name] == null || !parent[name].IsObject)
        {
            JsonData created = new JsonData();
            created.SetJsonType(JsonType.Object);
            parent[name] = created;
        }
        return parent[name];
    }

    private static JsonData toJsonData(object value)
    {
        if (value == null || value is JsonData)
        {
            return (JsonData)value;
        }
        return JsonMapper.ToObject(JsonMapper.ToJson(new[] { value }))[0];
    }

    private static void reloadLocalServer()
    {
        if (LocalServer.instance != null)
        {
            LocalServer.instance.reload();
        }
    }
}
