/*
 * Keeps a JSON store of launch parameters, saved in prefs under FV_KEY, whose readable values sit
 * in the init block. Construction and reset load the saved JSON, put back the saved user id, pass
 * the data through update and stamp HTTP_SERVER_UNIXTIME from ITime. update takes fresh server
 * data, hands any auth block to LocalDataManager and strips it before saving. getVar and setVar
 * read and write init entries; setVar also records the user id and the first non-local owner id in
 * PlayerPrefs.
 */
using System;
using Engine;
using Engine.Guid;
using Engine.Time;
using externalLib;
using LitJson;
using UnityEngine;
using utils;

public class FlashVars
{
    public static string REQUEST_URL = "REQUEST_URL";
    public static string STAT_URL = "STAT_URL";
    public static string URL_FOR_LOGGING = "URL_FOR_LOGGING";
    public static string URL_FOR_INSTALLS_DATA_RECEIVE = "URL_FOR_INSTALLS_DATA_RECEIVE";
    public static string DEFAULT_AVATAR_URL = "defaultAvatarUrl";
    public static string USER_ID = "USER_ID";
    public static string SOCIAL_USER_ID = "SOCIAL_USER_ID";
    public static string AUTH_KEY = "AUTH_KEY";
    public static string SESSION = "SESSION";
    public static string REDIRECT_URI = "REDIRECT_URI";
    public static string TEST_MODE = "TEST_MODE";
    public static string APP_ID = "APP_ID";
    public static string GROUP_ID = "GROUP_ID";
    public static string GROUP_LINK = "GROUP_LINK";
    public static string SOCIAL_NETWORK = "SOCIAL_NETWORK";
    public static string IS_REGISTER = "IS_REGISTER";
    public static string HTTP_SERVER_UNIXTIME = "HTTP_SERVER_UNIXTIME";
    public static string REPORT_ERROR_LINKE = "REPORT_ERROR_LINK";
    public static string GAME_GUIDE = "GAME_GUID";
    public static string CURRENT_TIME = "CURRENT_TIME";
    public static string CURRENT_TIMESTAMP = "CURRENT_TIMESTAMP";
    public static string VERSION_OFFERS = "VERSION_OFFERS";
    public static string SECONDS_TO_MARGE_PROGRESS = "SECONDS_TO_MARGE_PROGRESS";
    public static string MERGE_AFTER_LVL_END = "MERGE_AFTER_LVL_END";

    public static string ACTIVE_CLIENT_VERSION = "ACTIVE_CLIENT_VERSION";
    public static string OWNER_ID = "OWNER_ID";
    
    public static string BLOCK__INIT = "init";
    public static string BLOCK__AUTH = "auth";
    
    /// <summary>
    /// PlayerPrefs keys for the last user id set, which restoreUserId reads, and for the owner id,
    /// which stays until reset deletes it.
    /// </summary>
    private const string KEY_USER_ID = "FV_KEY_USER_ID";
    private const string KEY_OWNER_ID = "FV_KEY_OWNER_ID";
    private const string DL_KEY = "dl";

    public const string KEY_FB_REWARD_CAN_BE_RECEIVED = "KEY_FB_REWARD_CAN_BE_RECEIVED";
    
    /// <summary>
    /// The current parsed data; only update assigns it, and after update it never holds the auth
    /// block.
    /// </summary>
    private JsonData _flashVars;
    private readonly ITime _time;
    private readonly IUserGuidProvider _userGuidProvider;

    public FlashVars(ITime time, IUserGuidProvider userGuidProvider)
    {
        _time = time;
        _userGuidProvider = userGuidProvider;
        init();
    }

    /// <summary>
    /// Only the owner id is dropped; the saved user id and the FV_KEY data are loaded again.
    /// </summary>
    public void reset()
    {
        PlayerPrefs.DeleteKey(KEY_OWNER_ID);
        init();
    }

    private void init() {
        String json = LocalDataManager.getPrefsData("FV_KEY");

        Debug.Log("----------------------FLASHVARS----------------------------");
        Debug.Log("length: " + (json == null ? 0 : json.Length));
        Debug.Log("-----------------------------------------------------------");

        JsonData flashVars = Json.ToObject(json);

        // Runs before update, which replaces and saves _flashVars; initDefaultServerTime relies on
        // the _flashVars that update has just set.
        restoreUserId(flashVars);
        update(flashVars);
        initDefaultServerTime();
    }

    private void restoreUserId(JsonData fvData)
    {
        var userId = PlayerPrefs.GetString(KEY_USER_ID, String.Empty);
        if (!String.IsNullOrEmpty(userId))
        {
            fvData[BLOCK__INIT][USER_ID] = userId;
            fvData[BLOCK__INIT][SOCIAL_USER_ID] = userId;
        }
    }

    private void initDefaultServerTime()
    {
        Debug.Log(" HTTP_SERVER_UNIXTIME " + _time.unixTimeStamp());
        _flashVars[BLOCK__INIT]["HTTP_SERVER_UNIXTIME"] = _time.unixTimeStamp();
    }

    /// <summary>
    /// Rebuilds _flashVars from the response's serialized JSON instead of keeping the caller's
    /// object. Returns true when an auth block was present; that block is consumed and not saved
    /// under FV_KEY.
    /// </summary>
    public bool update(JsonData responce) {
        if (_flashVars != null) {
            _flashVars.Clear();
        }
        
        string str = responce.ToJson();
        _flashVars = Json.ToObject(str);   

        bool hasAuth = JsonDataAdapter.hasOwnProperty(_flashVars, BLOCK__AUTH);
        if (hasAuth) {
            LocalDataManager.updateAi(_flashVars[BLOCK__AUTH], true);
            saveFbRewardPossibility(_flashVars);
            JsonDataAdapter.removeProperty(_flashVars, BLOCK__AUTH);
        }
        
        LocalDataManager.updatePrefs("FV_KEY", _flashVars);

        return hasAuth;
    }

    private void saveFbRewardPossibility(JsonData fvData)
    {
        bool canBeReceived;
        // A missing dl entry counts as allowed; otherwise auth.dl.s must be a JSON boolean, stored
        // as 1 or 0.
        if (JsonDataAdapter.hasOwnProperty(fvData[BLOCK__AUTH], DL_KEY))
        {
            canBeReceived = (bool) fvData["auth"][DL_KEY]["s"];    
        }
        else
        {
            canBeReceived = true;
        }
        
        PlayerPrefs.SetInt(KEY_FB_REWARD_CAN_BE_RECEIVED, canBeReceived ? 1 : 0);
    }
    
    /// <summary>
    /// An init entry wins and comes back as JsonData. If none exists, OWNER_ID alone falls back to
    /// PlayerPrefs and gives an empty string when nothing is saved.
    /// </summary>
    public object getVar(string key, object defaultValue = null) {
        if (JsonDataAdapter.hasOwnProperty(_flashVars[BLOCK__INIT], key)) {
            return _flashVars[BLOCK__INIT][key];
        }

        if (key == OWNER_ID)
        {
            return PlayerPrefs.GetString(KEY_OWNER_ID, string.Empty);
        }
        return defaultValue;
    }

    public void setVar(string key, object value) {
        JsonData data = _flashVars[BLOCK__INIT];
        // Only an exact int is stored as a number. Every other value is cast to string, so any
        // other type throws, and a null value fails at GetType.
        if (value.GetType() == typeof(int)) {
            data[key] = (int) value;
        }
        else {
            data[key] = (string) value;
        }

        _flashVars[BLOCK__INIT] = data;

        if (key == USER_ID) {
            var userIdValue = (string) value;

            // A blank id or the device's own guid counts as local and never becomes the owner; the
            // first non-local id is saved as owner, and later ones leave it unchanged.
            if (String.IsNullOrEmpty(userIdValue) || userIdValue == _userGuidProvider.getGuid())
            {
                Debug.Log("SET_USER_ID: newUserId is local: " + userIdValue);
            }
            else
            {
                var ownerId = PlayerPrefs.GetString(KEY_OWNER_ID, string.Empty);
                if (String.IsNullOrEmpty(ownerId))
                {
                    Debug.Log("SET_USER_ID: no ownerId. set ownerId = " + userIdValue);
                    PlayerPrefs.SetString(KEY_OWNER_ID, userIdValue);
                }
                else
                {
                    Debug.LogFormat("SET_USER_ID: have ownerId={0}, newId={1}", ownerId, userIdValue);
                }
            }

            // Saved on every USER_ID write so restoreUserId can put it back into init on the next
            // load.
            PlayerPrefs.SetString(KEY_USER_ID, userIdValue);
        }
    }

    /// <summary>
    /// Rewrites dependent urls by substring: with old host h1 and new h2, a STAT_URL of h1/stat
    /// becomes h2/stat. REQUEST_URL, STAT_URL and URL_FOR_LOGGING must already be set, or ToString
    /// on null throws.
    /// </summary>
    public void updateHost(string hostUrl) {
        Debug.Log("HOST_UPDATED: " + hostUrl);
        String oldUrl = getVar(REQUEST_URL).ToString();
        setVar(REQUEST_URL, hostUrl);
        setVar(STAT_URL, getVar(STAT_URL).ToString().Replace(oldUrl, hostUrl));
        setVar(URL_FOR_LOGGING, getVar(URL_FOR_LOGGING).ToString().Replace(oldUrl, hostUrl));
        LocalDataManager.updatePrefs("FV_KEY", _flashVars);
    }

}
