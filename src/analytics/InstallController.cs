/*
 * Reports an install record to the game server once per device. tryToSendData returns early if a
 * PlayerPrefs flag marks an earlier success. Otherwise, inside OnlineChecker's callback, it
 * gathers OS, app version, stored install time, language and device details, asks the advertising
 * identifier provider for an id, and passes everything to serverFacade.sendInstall. The flag is
 * written only when the server replies with status 1, so any other outcome leaves it unset and a
 * later call sends again. getLanguage maps Unity's SystemLanguage to short language codes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using Core;
using utils;
using Engine;
using Engine.Guid;
using Net;

namespace analytics
{
    public class InstallController
    {
        /// <summary>
        /// PlayerPrefs key whose presence means the server has accepted the install data.
        /// </summary>
        const string IS_DATA_SENT_SUCCESFULLY = "IS_DATA_SENT_SUCCESFULLY";

        private readonly ILog _log;
        private readonly IAdvertisingIdentifierProvider _advertisingIdentifierProvider;

        public InstallController(ILog log, IAdvertisingIdentifierProvider advertisingIdentifierProvider)
        {
            _log = log;
            _advertisingIdentifierProvider = advertisingIdentifierProvider;
        }

        public void tryToSendData(IServerFacade serverFacade)
        {
            // check if we already sended
            if (PlayerPrefs.HasKey(IS_DATA_SENT_SUCCESFULLY))
            {
                _log.log("INSTALL AREADY SENT");
                return;
            }

            // Collection and sending happen inside this callback, not during the tryToSendData
            // call itself.
            OnlineChecker.checkOnline(() =>
            {
                string os = SystemInfo.operatingSystem;
                string ver = Application.version;
                // GetInt returns 0 if INSTALL_TIME was never stored.
                int time = PlayerPrefs.GetInt(AppConstants.INSTALL_TIME);
                string lang = getLanguage();
                string device = SystemInfo.deviceModel;
                // DeviceInfo.IsTablet picks "tablet", and every other device is reported as
                // "phone".
                string deviceCategory = DeviceInfo.IsTablet() ? "tablet" : "phone";
            
                // trackingEnabled and error are not checked, so advertisingId is sent as idfa
                // whatever it holds.
                _advertisingIdentifierProvider.getGuidAsync((advertisingId, trackingEnabled, error) =>
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("idfa", advertisingId);
                    data.Add("os", os);
                    data.Add("appVersion", ver);
                    data.Add("timeOpenGame", time.ToString());
                    data.Add("lang", lang);
                    data.Add("device", device);
                    data.Add("deviceCategory", deviceCategory);
                
                    serverFacade.sendInstall(
                        (obj) => 
                    {
                        // as yields null when the response object is not JsonData.
                        JsonData jsonObj = obj as JsonData;

                        if (JsonDataAdapter.hasOwnProperty(jsonObj, "status"))
                        {
                            int status = (int)jsonObj["status"];
                            // Any status other than 1 is accepted without logging and leaves the
                            // flag unset, so the install is sent again on a later call.
                            if (status == 1)
                            {
                                PlayerPrefs.SetInt(IS_DATA_SENT_SUCCESFULLY, 1);
                            }
                        }
                        else
                        {
                            // A reply without a status field is logged and also leaves the flag
                            // unset.
                            _log.logError("status not sound");
                        }
                    },

                        (err) => 
                    {
                        // Request errors are only logged, and the flag stays unset for a later
                        // retry.
                        _log.logError("INSTALL ERROR: " + err);
                    },
                        data);
                });          
            }, false);
        }

        string getLanguage()
        {
            // Most cases return two-letter ISO 639-1 codes. The Chinese variants return longer
            // codes, for example ChineseSimplified gives zh-cn, and Unknown returns the word
            // itself.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans: return "af";
                case SystemLanguage.Arabic: return "ar";
                case SystemLanguage.Basque: return "eu";
                case SystemLanguage.Belarusian: return "be";
                case SystemLanguage.Bulgarian: return "bg";
                case SystemLanguage.Catalan: return "ca";
                case SystemLanguage.Chinese: return "zh";
                case SystemLanguage.Czech: return "cs";
                case SystemLanguage.Danish: return "da";
                case SystemLanguage.Dutch: return "nl";
                case SystemLanguage.English: return "en";
                case SystemLanguage.Estonian: return "et";
                case SystemLanguage.Faroese: return "fo";
                case SystemLanguage.Finnish: return "fi";
                case SystemLanguage.French: return "fr";
                case SystemLanguage.German: return "de";
                case SystemLanguage.Greek: return "el";
                case SystemLanguage.Hebrew: return "he";
                case SystemLanguage.Hungarian: return "hu";
                case SystemLanguage.Icelandic: return "is";
                case SystemLanguage.Indonesian: return "id";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.Japanese: return "ja";
                case SystemLanguage.Korean: return "ko";
                case SystemLanguage.Latvian: return "lv";
                case SystemLanguage.Lithuanian: return "lt";
                case SystemLanguage.Norwegian: return "no";
                case SystemLanguage.Polish: return "pl";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.Romanian: return "ro";
                case SystemLanguage.Russian: return "ru";
                case SystemLanguage.SerboCroatian: return "sr";
                case SystemLanguage.Slovak: return "sk";
                case SystemLanguage.Slovenian: return "sl";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.Swedish: return "sv";
                case SystemLanguage.Thai: return "th";
                case SystemLanguage.Turkish: return "tr";
                case SystemLanguage.Ukrainian: return "uk";
                case SystemLanguage.Vietnamese: return "vi";
                case SystemLanguage.ChineseSimplified: return "zh-cn";
                case SystemLanguage.ChineseTraditional: return "zh-tr";
                case SystemLanguage.Unknown: return "Unknown";
            }

            // Any SystemLanguage value without a case above falls through to "Stub".
            return "Stub";
        }
    }
}
