using System.Xml;
using Engine.Cache;
using Engine.Time;
using LitJson;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads offers.xml from the file cache: the offers under the "offers" root, each with its
    /// prices, the time it is on sale (start_time to end_time, unix seconds) and its reward.
    /// </summary>
    public class OffersXmlWrapper
    {
        private const string FILE = "offers.xml";

        private readonly IFileCache _fileCache;

        private readonly ITime _time;

        private XmlNode _offersNode;

        public OffersXmlWrapper(IFileCache fileCache, ITime time)
        {
            _fileCache = fileCache;
            _time = time;
        }

        public void load()
        {
            _offersNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["offers"];
        }

        /// <summary>
        /// The offer with this id, or null.
        /// </summary>
        public XmlNode getOffer(string id)
        {
            return XmlDataAdapter.findChild(_offersNode, x => XmlDataAdapter.attrAsString(x, "id") == id);
        }

        /// <summary>
        /// The offers on sale now, keyed by id, in the server's offer form: "i" id, "p" price,
        /// "op" old price, "d" discount (when given) and "r" the reward, one group per reward
        /// attribute and per reward item ({"1":{"money":212},"2":{"202":5}}).
        /// </summary>
        public JsonData getActiveActionsList()
        {
            int now = _time.unixTimeStamp();
            JsonData result = new JsonData();
            result.SetJsonType(JsonType.Object);
            foreach (XmlNode offer in XmlDataAdapter.getChildrenOfType(_offersNode, "offer"))
            {
                if (XmlDataAdapter.attrAsInt(offer, "start_time") <= now && now < XmlDataAdapter.attrAsInt(offer, "end_time"))
                {
                    result[XmlDataAdapter.attrAsString(offer, "id")] = toServerOffer(offer);
                }
            }
            return result;
        }

        private static JsonData toServerOffer(XmlNode offer)
        {
            JsonData data = new JsonData();
            data["i"] = XmlDataAdapter.attrAsInt(offer, "id");
            data["p"] = XmlDataAdapter.attrAsDouble(offer, "price");
            data["op"] = XmlDataAdapter.attrAsDouble(offer, "old_price");
            if (XmlDataAdapter.hasOwnProperty(offer, "discount"))
            {
                data["d"] = XmlDataAdapter.attrAsInt(offer, "discount");
            }

            JsonData rewards = new JsonData();
            rewards.SetJsonType(JsonType.Object);
            XmlNode reward = offer["reward"];
            if (reward != null)
            {
                foreach (XmlAttribute attribute in reward.Attributes)
                {
                    addRewardGroup(rewards, attribute.Name, attribute.Value);
                }
                if (reward["items"] != null)
                {
                    foreach (XmlNode item in XmlDataAdapter.getChildrenOfType(reward["items"], "item"))
                    {
                        addRewardGroup(rewards, XmlDataAdapter.attrAsString(item, "id"), XmlDataAdapter.attrAsString(item, "value"));
                    }
                }
            }
            data["r"] = rewards;
            return data;
        }

        /// <summary>
        /// A whole number stays a number; any other value ("max") stays text.
        /// </summary>
        private static void addRewardGroup(JsonData rewards, string type, string value)
        {
            int count;
            JsonData group = new JsonData();
            group[type] = int.TryParse(value, out count) ? new JsonData(count) : new JsonData(value);
            rewards[(rewards.Count + 1).ToString()] = group;
        }
    }
}
