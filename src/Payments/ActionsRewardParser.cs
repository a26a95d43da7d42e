/*
 * Turns a payment XML node into a list of PaymentReward entries by finding a matching offer or
 * action node and reading its rewards. The abstract base does all the parsing, and each subclass
 * only supplies the lookup by payment id from its own XML wrapper. Entries come first from the
 * node's own type and count attributes, then from the known attributes of its reward child, then
 * from that child's items list.
 */
using System.Collections.Generic;
using System.Xml;
using utils;

namespace Payments
{
    public class OffersRewardParser : ActionsAndOffersRewardParser
    {
        [Zenject.Inject]
        private readonly Xmls.OffersXmlWrapper _offersXml;

        protected override XmlNode getData(string paymentId)
        {
            return _offersXml.getOffer(paymentId);
        }
    }

    public class ActionsRewardParser : ActionsAndOffersRewardParser
    {
        [Zenject.Inject]
        private readonly Xmls.ActionsXmlWrapper _actionsXml;

        protected override XmlNode getData(string paymentId)
        {
            return _actionsXml.getAction(paymentId);
        }
    }

    public abstract class ActionsAndOffersRewardParser : RewardParser
    {
        [Zenject.Inject]
        private readonly Engine.ILog _log;

        /// <summary>
        /// A null result from this lookup makes getRewards return an empty list.
        /// </summary>
        protected abstract XmlNode getData(string paymentId);

        /// <summary>
        /// Attribute names read from the reward child, in this order; an attribute that is absent
        /// is skipped rather than read as empty.
        /// </summary>
        private string[] _types = new string[]
        {
            "money",
            "gold",
            "keys",
            "energy",
            "energy_no_limit",
            "energy_max",
            "energy_add_max",
        };

        public List<PaymentReward> getRewards(XmlNode payment)
        {
            var result = new List<PaymentReward>();
            var paymentId = XmlDataAdapter.attrAsString(payment, "id");
            var data = getData(paymentId);
            if (data != null)
            {
                // Only the reward child is read; a reward2 child is logged as an error and
                // otherwise ignored.
                if (data["reward2"] != null)
                {
                    _log.logErrorFormat("reward2 ignored: paymentId={0}", paymentId);
                }

                var type = XmlDataAdapter.attrAsString(data, "type");
                var count = XmlDataAdapter.attrAsString(data, "count");
                // An empty or literal "0" count adds nothing, so a node that has only a reward
                // child contributes no top-level entry.
                if (!string.IsNullOrEmpty(count) && count != "0")
                {
                    result.Add(new PaymentReward(type, count, false));
                }
                data = data["reward"];
                if (data != null)
                {
                    for (int i = 0; i < _types.Length; ++i)
                    {
                        type = _types[i];
                        if (!XmlDataAdapter.hasOwnProperty(data, type)) continue;
                        count = XmlDataAdapter.attrAsString(data, type);
                        // For example, energy="max" becomes type energy_max and keeps "max" as its
                        // count.
                        if (type == "energy" && count == "max")
                        {
                            type = "energy_max";
                        }
                        if (!string.IsNullOrEmpty(count) && count != "0")
                        {
                            result.Add(new PaymentReward(type, count, false));
                        }
                    }

                    var items = data["items"];
                    if (items != null)
                    {
                        var children = XmlDataAdapter.getChildrenOfType(items, "item");
                        for (int i = 0; i < children.Count; ++i)
                        {
                            var node = children[i];
                            // Items are flagged true and their value is taken as-is, with none of
                            // the empty or "0" filtering applied to currencies.
                            result.Add(new PaymentReward(
                                XmlDataAdapter.attrAsString(node, "id"),
                                XmlDataAdapter.attrAsString(node, "value"),
                                true));
                        }
                    }
                }
            }
            return result;
        }
    }
}
