/*
 * Rewrites the parsed game XML in place. createStubs adds a floors element under the game node,
 * splits each maps child into two floor elements with consecutive ids, and writes floorsFrom and
 * floorsTo back onto the map node. transformChests moves each chest's money, gold, keys and energy
 * amounts into reward elements inside a new sub element with id 0. It also moves the chest's
 * existing children into that sub. The game node must contain a maps element for the first method
 * and a chests element for the second.
 */
using System.Xml;
using Xmls;
using utils;
using app;

namespace Customization.restaurant
{
    public class XmlsAdapter : IXmlsAdapter
    {
        public XmlsAdapter()
        {
        }

        public void createStubs(XmlNode gameNode)
        {
            createFloors(gameNode);
        }

        private void createFloors(XmlNode gameNode)
        {
            var doc = gameNode.OwnerDocument;
            var floors = doc.CreateNode(XmlNodeType.Element, "floors", null);
            // The floors element is attached before the loop, so it exists even when maps has no
            // children.
            gameNode.AppendChild(floors);

            var maps = gameNode["maps"];
            var floorId = 0;

            for (int i = 0; i < maps.ChildNodes.Count; i++)
            {
                var node = maps.ChildNodes[i];

                var locationsfrom = XmlDataAdapter.attrAsInt(node, "locationsfrom", false);
                var locationsto = XmlDataAdapter.attrAsInt(node, "locationsto", false);

                var bonusLevelFrom = XmlDataAdapter.attrAsInt(node, "bonusLevelFrom", false);
                var bonusLevelTo = XmlDataAdapter.attrAsInt(node, "bonusLevelTo", false);

                // Splits the map's location range in two: the first floor gets locationsfrom to
                // locationsfrom+half and the second floor the rest. Example: 1 to 10 gives count
                // 10, half 5, floors 1-6 and 7-10; 1 to 9 gives half 4, floors 1-5 and 6-9.
                int count = locationsto - locationsfrom + 1;
                int halfCount = count / 2;

                floors.AppendChild(createFloors(doc, floorId, locationsfrom, locationsfrom + halfCount, bonusLevelFrom));
                // The first floor carries bonusLevelFrom and the second bonusLevelTo.
                floors.AppendChild(createFloors(doc, floorId + 1, locationsfrom + halfCount + 1, locationsto, bonusLevelTo));

                XmlDataAdapter.appendAttribute(XmlDataAdapter.appendAttribute(node, "floorsFrom", floorId.ToString()), "floorsTo", (floorId + 1).ToString());

                // Each map uses two floor ids, so map i owns floors 2i and 2i+1.
                floorId += 2;
            }
        }

        /// <summary>
        /// Builds one floor element with id, minLevel, maxLevel and bonusLevel attributes; the
        /// caller appends it.
        /// </summary>
        private XmlNode createFloors(XmlDocument doc, int floorId, int locationsfrom, int locationsto, int bonusLevel)
        {
            return XmlDataAdapter.appendAttribute(XmlDataAdapter.appendAttribute(XmlDataAdapter.appendAttribute(XmlDataAdapter.appendAttribute(doc.CreateNode(XmlNodeType.Element, "floor", null),
                "id", floorId.ToString()),
                "minLevel", locationsfrom.ToString()),
                "maxLevel", locationsto.ToString()),
                "bonusLevel", bonusLevel.ToString());
        }

        public void transformChests(XmlNode gameNode)
        {
            var doc = gameNode.OwnerDocument;
            var chests = gameNode["chests"];

            for (int i = 0; i < chests.ChildNodes.Count; i++)
            {
                var node = chests.ChildNodes[i];
                // Rewards go in a sub element with id 0. Only amounts above zero create a reward
                // element.
                var reward = XmlDataAdapter.appendAttribute(doc.CreateNode(XmlNodeType.Element, "sub", null), "id", "0");

                var money = XmlDataAdapter.attrAsInt(node, "money", false);
                if (money > 0) reward.AppendChild(createReward(doc, "money", money));

                var gold = XmlDataAdapter.attrAsInt(node, "gold", false);
                if (gold > 0) reward.AppendChild(createReward(doc, "gold", gold));

                var keys = XmlDataAdapter.attrAsInt(node, "keys", false);
                if (keys > 0) reward.AppendChild(createReward(doc, "keys", keys));

                var energy = XmlDataAdapter.attrAsInt(node, "energy", false);
                if (energy > 0) reward.AppendChild(createReward(doc, "energy", energy));

                // Walks backwards because RemoveChild shrinks ChildNodes during the loop. The
                // moved children land in reverse order after the currency rewards.
                for (int j = node.ChildNodes.Count - 1; j >= 0; j--)
                {
                    var child = node.ChildNodes[j];
                    node.RemoveChild(child);
                    reward.AppendChild(child);
                }

                // All original children have been moved by now, so the sub element becomes the
                // chest's only child.
                node.AppendChild(reward);
            }
        }

        /// <summary>
        /// Builds a reward element with id and count attributes.
        /// </summary>
        private XmlNode createReward(XmlDocument doc, string id, int count)
        {
            return XmlDataAdapter.appendAttribute(XmlDataAdapter.appendAttribute(doc.CreateNode(XmlNodeType.Element, "reward", null),
                "id", id),
                "count", count.ToString());
        }
    }
}
