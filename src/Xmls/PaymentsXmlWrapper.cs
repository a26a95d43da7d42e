using System.Collections.Generic;
using System.Xml;
using Engine.Cache;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads payment.xml from the file cache: every store product ("payment" nodes under the
    /// "payments" root), the plain packs and the offers alike, with its store id (purchase_id, and
    /// old_purchase_id for a product renamed in the store) and its reward.
    /// </summary>
    public class PaymentsXmlWrapper
    {
        private const string FILE = "payment.xml";

        private readonly IFileCache _fileCache;

        private XmlNode _paymentsNode;

        public PaymentsXmlWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public void load()
        {
            _paymentsNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["payments"];
        }

        public XmlNode paymentsXml()
        {
            return _paymentsNode;
        }

        /// <summary>
        /// Null until the file is loaded.
        /// </summary>
        public List<XmlNode> getPayments()
        {
            return _paymentsNode == null ? null : XmlDataAdapter.getChildrenOfType(_paymentsNode, "payment");
        }

        /// <summary>
        /// The payment sold under this store id, current or old, or null.
        /// </summary>
        public XmlNode getPaymentByPurchaseId(string purchaseId)
        {
            return XmlDataAdapter.findChild(_paymentsNode, x => XmlDataAdapter.attrAsString(x, "purchase_id") == purchaseId
                || XmlDataAdapter.attrAsString(x, "old_purchase_id") == purchaseId);
        }

        /// <summary>
        /// The payment of an offer by the offer's id, or null.
        /// </summary>
        public XmlNode getOfferById(string id)
        {
            return XmlDataAdapter.findChild(_paymentsNode, x => XmlDataAdapter.attrAsString(x, "id") == id);
        }
    }
}
