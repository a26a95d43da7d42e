/*
 * Loads advertising settings from a cached XML file and answers queries about individual ads and
 * the fortune-wheel probability tables. load must run first: it parses the file, keeps the ads
 * root and its wheel child, and builds a lookup of the wheel tables. Before that, or when the file
 * is absent from the cache, the node fields stay null and IsLoaded reports false. The per-ad
 * getters search the root's children for a matching id attribute and fall back to a default when
 * the ad or the attribute is missing.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Engine.Cache;
using Engine;
using utils;

namespace Xmls
{
    public class AdvertismentXmlWrapper
    {
        private readonly IFileCache _fileCache;

        private XmlDocument _xml;

        private XmlNode _adsNode;

        private XmlNode _wheelNode;

        /// <summary>
        /// Maps each wheel probability table id to its own map from item id to that item's
        /// probability value.
        /// </summary>
        private Dictionary<int, Dictionary<int, int>> _wheel;

        private const string FILE = "ads.xml";

        private string ATTRIBUTE__VIEWS = "views_number";

        private string ATTRIBUTE__RESET_TIME = "reset_intervall_minutes";

        private string ATTRIBUTE__START_SHOWING_LEVEL = "start_showing_level";


        public AdvertismentXmlWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
            _wheel = new Dictionary<int, Dictionary<int, int>>();
        }

        public void load()
        {
            // When the file is not cached, nothing is parsed and the wrapper stays unloaded;
            // IsLoaded shows which case occurred.
            if (_fileCache.containsFile(FILE))
            {
                string data = _fileCache.getText(FILE);

                _xml = Engine.Utils.loadXmlWithoutComments(data);
                Debug.Log("advertizing content = " + data);
                _adsNode = _xml["ads"];

                _wheelNode = this["wheel"];
                fillInDictionary();
            }
        }

        /// <summary>
        /// Each probability child becomes one entry keyed by its id attribute. A repeated table id
        /// or item id overwrites the earlier entry, so the last one in the file wins.
        /// </summary>
        private void fillInDictionary()
        {
            List<XmlNode> list = XmlDataAdapter.getChildrenOfType(_wheelNode, "probability");
            for (int i = 0; i < list.Count; i++)
            {
                XmlNode probabilityNode = list[i];
                Dictionary<int, int> dict = new Dictionary<int, int>();
                List<XmlNode> childrenOfType = XmlDataAdapter.getChildrenOfType(probabilityNode, "item");
                for (int j = 0; j < childrenOfType.Count; j++)
                {
                    XmlNode node2 = childrenOfType[j];
                    dict[XmlDataAdapter.attrAsInt(node2, "id")] = XmlDataAdapter.attrAsInt(node2, "prob");
                }
                _wheel[XmlDataAdapter.attrAsInt(probabilityNode, "id")] = dict;
            }
        }

        public XmlNode this[string name]
        {
            get { return _adsNode[name]; }
        }
        
        public XmlNode getAd(string id)
        {
            return XmlDataAdapter.findChild(_adsNode, ( XmlNode x ) =>
                {
                    return XmlDataAdapter.attrAsString(x, "id") == id;
                });
        }

        /// <summary>
        /// Returns the first child node of the ad element whose id attribute matches.
        /// </summary>
        public XmlNode getAdReward(string id)
        {
            return XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
            {
                return XmlDataAdapter.attrAsString(x, "id") == id;
            }).FirstChild;
        }


        /// <summary>
        /// Answers int.MaxValue when the root is unloaded, no ad has this id, or the ad lacks
        /// views_number; otherwise it returns the attribute's integer value.
        /// </summary>
        public int getAdTotalViews(string id)
        {
            if (_adsNode == null || XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                {
                    return XmlDataAdapter.attrAsString(x, "id") == id;
                }) == null || !XmlDataAdapter.hasOwnProperty(XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                    {
                        return XmlDataAdapter.attrAsString(x, "id") == id;
                    }), ATTRIBUTE__VIEWS)) {
                return int.MaxValue;
            }

            return XmlDataAdapter.attrAsInt(XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                    {
                    return XmlDataAdapter.attrAsString(x, "id") == id;
                    }), ATTRIBUTE__VIEWS);
        }

        /// <summary>
        /// Uses the same int.MaxValue fallback as the view count, but a configured negative
        /// interval is clamped to 0, so -5 returns 0.
        /// </summary>
        public int getAdsViewsResetTime(string id)
        {
            if (_adsNode == null || XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                    {
                    return XmlDataAdapter.attrAsString(x, "id") == id;
                    }) == null || !XmlDataAdapter.hasOwnProperty(XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                        {
                        return XmlDataAdapter.attrAsString(x, "id") == id;
                        }), ATTRIBUTE__RESET_TIME)) {
                return int.MaxValue;
            }

            int time = XmlDataAdapter.attrAsInt(XmlDataAdapter.findChild(_adsNode, (XmlNode x) => {
                return XmlDataAdapter.attrAsString(x, "id") == id;
            }), ATTRIBUTE__RESET_TIME);

            if (time < 0) {
                return 0;
            }  else {
                return time;
            }

          
        }

        /// <summary>
        /// Unlike the other per-ad getters, a missing ad or attribute yields 0 rather than
        /// int.MaxValue.
        /// </summary>
        public int getAdStartLevel(string id) {
            if (_adsNode == null || XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                {
                    return XmlDataAdapter.attrAsString(x, "id") == id;
                }) == null || !XmlDataAdapter.hasOwnProperty(XmlDataAdapter.findChild(_adsNode, (XmlNode x) =>
                    {
                        return XmlDataAdapter.attrAsString(x, "id") == id;
                    }), ATTRIBUTE__START_SHOWING_LEVEL)) {
                return 0;
            }

            return XmlDataAdapter.attrAsInt(XmlDataAdapter.findChild(_adsNode, (XmlNode x) => {
                return XmlDataAdapter.attrAsString(x, "id") == id;
            }), ATTRIBUTE__START_SHOWING_LEVEL);
        }

        /// <summary>
        /// Reads an attribute of the ads root element itself, not of a child ad.
        /// </summary>
        public int getAttribute(string id)
        {
            return XmlDataAdapter.attrAsInt(_adsNode, id);
        }
        
        public List<XmlNode> getAds() {
            return XmlDataAdapter.getChildrenOfType(_adsNode, "ad");
        }

        /// <summary>
        /// Получить колесо по номеру дня показа
        /// </summary>
        /// <param name="showTimeNumber">День, в который должно быть показано колесо</param>
        public Dictionary<int, int> getWheelAdsByDay(int showTimeNumber)
        {            
            // The key is a probability table id read in fillInDictionary; a number with no table
            // throws KeyNotFoundException from the dictionary indexer.
            return _wheel[showTimeNumber];
        }

        /// <summary>
        /// получить награду по типу попытки
        /// </summary>
        /// <param name="attempt">Тип попытки</param>
        public XmlNode getWheelRewardByAttempt(int attempt)
        {
            // Attempts 0 and 1 map to the first probability child and every later attempt to the
            // second, so attempt 3 returns index 1. With fewer than two children, a later attempt
            // goes past the end of the list.
            int order = attempt <= 1 ? 0 : 1;
            return XmlDataAdapter.getChildrenOfType(_wheelNode, "probability")[order];
        }

        public bool IsLoaded {
            get {
                // True only after load found the file and the XML has both an ads root and a wheel
                // child.
                return _xml != null && _adsNode != null && _wheelNode != null;
            }
        }
    }
}
