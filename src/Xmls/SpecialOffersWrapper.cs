using System.Xml;
using Engine.Cache;
using LitJson;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads spOffer.xml from the file cache: under the "spOffer" root the lottery (its cohorts of
    /// decoy reward coefficients) and the benefit for the next payment ("nextBenefit", its "c" the
    /// reward multiplier).
    /// </summary>
    public class SpecialOffersWrapper
    {
        private const string FILE = "spOffer.xml";

        private readonly IFileCache _fileCache;

        private XmlNode _spOfferNode;

        public SpecialOffersWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public void load()
        {
            _spOfferNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["spOffer"];
        }

        public XmlNode getLottery()
        {
            return _spOfferNode["lottery"];
        }

        /// <summary>
        /// The benefit in the server's form, {"bn":{"c":2}}; "bn" is an empty object when the file
        /// has no benefit.
        /// </summary>
        public JsonData getNextBenefitData()
        {
            JsonData benefit = new JsonData();
            benefit.SetJsonType(JsonType.Object);
            XmlNode node = _spOfferNode["nextBenefit"];
            if (node != null)
            {
                benefit["c"] = XmlDataAdapter.attrAsInt(node, "c");
            }

            JsonData data = new JsonData();
            data["bn"] = benefit;
            return data;
        }
    }
}
