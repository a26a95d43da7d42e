using System.Collections.Generic;
using Engine.Cache;
using externalLib;

namespace Engine.Localization
{
    public interface ILocalization
    {
        /// <summary>
        /// The text of the key in the active language; the key itself when there is no such text.
        /// </summary>
        string this[string key] { get; }

        void load();
        bool containsString(string key);
    }

    /// <summary>
    ///     Texts of the active language, read through the file cache from
    ///     &lt;path&gt;texts_&lt;language&gt;.json (a JSON object key → text), so an updated copy
    ///     wins over the shipped one. After a language change the next look-up loads the new
    ///     language's texts.
    /// </summary>
    public class Localization : ILocalization
    {
        private readonly string _path;
        private readonly ILanguageSource _languageSource;
        private readonly IFileCache _fileCache;

        private string _language;
        private Dictionary<string, string> _texts;

        public Localization(string path, ILanguageSource languageSource, IFileCache fileCache)
        {
            _path = path;
            _languageSource = languageSource;
            _fileCache = fileCache;
        }

        public string this[string key]
        {
            get
            {
                string text;
                return texts.TryGetValue(key, out text) ? text : key;
            }
        }

        /// <summary>
        /// Reads the file again, so texts that the data updater has just replaced are taken.
        /// </summary>
        public void load()
        {
            _language = _languageSource.activeLanguage;
            _texts = Json.ToObject<Dictionary<string, string>>(_fileCache.getText(_path + "texts_" + _language + ".json"));
        }

        public bool containsString(string key)
        {
            return texts.ContainsKey(key);
        }

        private Dictionary<string, string> texts
        {
            get
            {
                if (_texts == null || _language != _languageSource.activeLanguage)
                {
                    load();
                }
                return _texts;
            }
        }
    }
}
