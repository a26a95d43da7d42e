/*
 * Builds rewards for a chest purchase by reading the payment's id and sub attributes as integers,
 * fetching that sub-chest from the game XML, and turning each reward child into one PaymentReward
 * flagged false.
 */
using System.Collections.Generic;
using System.Xml;
using utils;

namespace Payments
{
    public class ChestsRewardParser : RewardParser
    {
        [Zenject.Inject]
        private readonly Xmls.GameXmlWrapper _gameXml;

        public List<PaymentReward> getRewards(XmlNode payment)
        {
            var result = new List<PaymentReward>();
            var chestId = XmlDataAdapter.attrAsInt(payment, "id", false);
            var subId = XmlDataAdapter.attrAsInt(payment, "sub", false);
            var subChest = _gameXml.getSubChest(chestId, subId);
            if (subChest != null)
            {
                var children = XmlDataAdapter.getChildrenOfType(subChest, "reward");
                for (int i = 0; i < children.Count; ++i)
                {
                    var node = children[i];
                    var type = XmlDataAdapter.attrAsString(node, "id");
                    var count = XmlDataAdapter.attrAsString(node, "count");
                    // An energy reward whose type attribute is "unlimit" becomes energy_no_limit,
                    // and any other subtype stays plain energy. Counts are passed through without
                    // filtering.
                    if (type == "energy")
                    {
                        var subtype = XmlDataAdapter.attrAsString(node, "type");
                        if (subtype == "unlimit")
                        {
                            type = "energy_no_limit";
                        }
                    }
                    result.Add(new PaymentReward(type, count, false));
                }
            }
            return result;
        }
    }
}
