using System;
using UnityEngine;

namespace Engine.Localization
{
    public interface ILanguageSource : IObservable
    {
        /// <summary>
        /// Short language code such as "en" or "ru".
        /// </summary>
        string activeLanguage { get; set; }
    }

    /// <summary>
    ///     The player's language, kept in PlayerPrefs. Until one is chosen it follows the system
    ///     language: "ru" for Russian, otherwise "en". A change raises
    ///     OnChanged("activeLanguage", old, new).
    /// </summary>
    public class LanguageSource : ILanguageSource
    {
        private const string PREFS_KEY = "activeLanguage";

        public Action<string, object, object> OnChanged { get; set; }

        public string activeLanguage
        {
            get
            {
                return PlayerPrefs.GetString(PREFS_KEY, systemLanguage());
            }
            set
            {
                var old = activeLanguage;
                if (old == value)
                {
                    return;
                }
                PlayerPrefs.SetString(PREFS_KEY, value);
                OnChanged.safeCall("activeLanguage", old, value);
            }
        }

        private static string systemLanguage()
        {
            return Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";
        }
    }
}
