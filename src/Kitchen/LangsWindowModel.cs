/*
 * Backs the language picker. It lists language nodes from the langs XML wrapper and builds a
 * localized title for each. On a selection it sets the active language and closes the window
 * through the UI manager. Language ids are cut at the first underscore, so only the prefix is used
 * for titles and for the active language.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Engine.Localization;
using UnityEngine.UI;
using Xmls;
using Zenject;

namespace Kitchen
{
    public class LangsWindowModel : ILangsWindowModel
    {
        [Inject] private ILog _log;

        [Inject] private readonly ILanguageSource _languageSource;

        private readonly ILocalization _localization;
        private readonly IUIManager _uiManager;
        private readonly LangsXmlWrapper _langsXML;

        public Action<string, object, object> OnChanged { get; set; }

        public LangsWindowModel(
            IUIManager uiManager,
            LangsXmlWrapper langsXML,
            ILanguageSource languageSource,
            ILocalization localization)
        {
            _uiManager = uiManager;
            _langsXML = langsXML;
            _languageSource = languageSource;
            _localization = localization;
        }

        public void close()
        {
            _uiManager.closeWindow(this);
        }

        public void destroy()
        {
        }

        public void init()
        {
        }

        public List<XmlNode> langs()
        {
            return _langsXML.getLangs();
        }

        public string getTitle(string lang)
        {
            // Example: "en_US" gives the key LANG_EN.
            return _localization["LANG_" + lang.Split('_')[0].ToUpper()];
        }

        public void changeLang(string langId)
        {
            _log.log("Lang changed to :: " + langId.Split('_')[0]);
            _languageSource.activeLanguage = langId.Split('_')[0];
            // Passes true to closeWindow, unlike close(), which uses the one-argument form.
            _uiManager.closeWindow(this, true);
        }
    }
}
