using System.Collections.Generic;
using System.Xml;
using Engine.Cache;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads game.xml from the file cache: the game's rules under the "game" root (maps,
    /// locations, items, chests, tutorial, ...). Loading reshapes the data through IXmlsAdapter:
    /// floors are built from the maps and each chest's rewards are wrapped in a sub node.
    /// </summary>
    public class GameXmlWrapper
    {
        private const string FILE = "game.xml";

        private readonly IFileCache _fileCache;

        private readonly IXmlsAdapter _xmlsAdapter;

        private XmlNode _gameNode;

        private Dictionary<int, int> _multishapeItems = new Dictionary<int, int>();

        public GameXmlWrapper(IFileCache fileCache, IXmlsAdapter xmlsAdapter)
        {
            _fileCache = fileCache;
            _xmlsAdapter = xmlsAdapter;
        }

        /// <summary>
        /// Reads the cached file again, so a copy the data updater has replaced is picked up.
        /// </summary>
        public void load()
        {
            XmlDocument xml = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE));
            _gameNode = xml["game"];
            _xmlsAdapter.createStubs(_gameNode);
            _xmlsAdapter.transformChests(_gameNode);
        }

        /// <summary>
        /// A root node by its name ("maps", "locations", "items", ...), or null.
        /// </summary>
        public XmlElement this[string name]
        {
            get { return _gameNode[name]; }
        }

        /// <summary>
        /// Any child of "items" (item, prod, continuation) with this id, or null.
        /// </summary>
        public XmlNode getItem(int id)
        {
            return findById(_gameNode["items"], id.ToString());
        }

        public XmlNode getIngameItem(int id)
        {
            return findById(_gameNode["ingameItems"], id.ToString());
        }

        /// <summary>
        /// The children of "items" with this element name ("item" or "prod"); copies of them when
        /// clone is set.
        /// </summary>
        public List<XmlNode> getItemsOfType(string type, bool clone = false)
        {
            List<XmlNode> list = XmlDataAdapter.getChildrenOfType(_gameNode["items"], type);
            if (clone)
            {
                list = list.ConvertAll(x => x.Clone());
            }
            return list;
        }

        /// <summary>
        /// The children of "items" that carry the attribute, e.g. "boost" for the boosters offered
        /// before a level.
        /// </summary>
        public List<XmlNode> getItemsWithTypeAttribute(string attribute)
        {
            return XmlDataAdapter.getChildrenAsList(_gameNode["items"]).FindAll(x => XmlDataAdapter.hasOwnProperty(x, attribute));
        }

        /// <summary>
        /// A location by id from "locations", or from "bonusLevels" for a bonus level; null when
        /// there is none.
        /// </summary>
        public XmlNode getLocation(string id, bool isBonusLevel)
        {
            return findById(_gameNode[isBonusLevel ? "bonusLevels" : "locations"], id);
        }

        /// <summary>
        /// A chest's reward set ("sub" node) by chest id and sub id, or null.
        /// </summary>
        public XmlNode getSubChest(int chestId, int subId)
        {
            XmlNode chest = findById(_gameNode["chests"], chestId.ToString());
            return chest == null ? null : XmlDataAdapter.findChild(chest, x => x.Name == "sub" && XmlDataAdapter.attrAsInt(x, "id") == subId);
        }

        /// <summary>
        /// Collects the dishes that come in several shapes: each prod with a multishape child is
        /// keyed by its id, with the shape group's id as value. The dishes of one group are the
        /// shapes the player chooses from.
        /// </summary>
        public void initMultishapeItems()
        {
            _multishapeItems = new Dictionary<int, int>();
            foreach (XmlNode prod in getItemsOfType("prod"))
            {
                XmlNode multishape = prod["multishape"];
                if (multishape != null)
                {
                    _multishapeItems[XmlDataAdapter.attrAsInt(prod, "id")] = XmlDataAdapter.attrAsInt(multishape, "id");
                }
            }
        }

        public Dictionary<int, int> getMultishapeItems
        {
            get { return _multishapeItems; }
        }

        private static XmlNode findById(XmlNode parent, string id)
        {
            return XmlDataAdapter.findChild(parent, x => XmlDataAdapter.attrAsString(x, "id") == id);
        }
    }
}
