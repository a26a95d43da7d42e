/*
 * Looks up per-level map data in the game XML: the first "maps" child whose locationsfrom to
 * locationsto range (both ends inclusive) contains the user level supplies a kitchen id or a
 * background id.
 */
using Xmls;

namespace shop
{
	using System.Xml;

	public static class ShopHelper
	{
		public static int checkNeedKitchen(GameXmlWrapper gameXML, int userLevel)
		{
			XmlNode xmlNode = gameXML["maps"];
			for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
			{
				XmlNode node = xmlNode.ChildNodes[i];
				// With from 5 and to 10, levels 5 through 10 all match this node.
				if (userLevel >= utils.XmlDataAdapter.attrAsInt(node, "locationsfrom") && userLevel <= utils.XmlDataAdapter.attrAsInt(node, "locationsto"))
				{
					return utils.XmlDataAdapter.attrAsInt(node, "kitchenID");
				}
			}
			// Returns 0 when no range contains the level.
			return 0;
		}

        public static string getBackID(GameXmlWrapper gameXML, int userLevel)
        {
            XmlNode xmlNode = gameXML["maps"];
            
			// Stays empty when no range contains the level.
			string result = string.Empty;
			
			for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
            {
                XmlNode node = xmlNode.ChildNodes[i];
                if (userLevel >= utils.XmlDataAdapter.attrAsInt(node, "locationsfrom", false) && userLevel <= utils.XmlDataAdapter.attrAsInt(node, "locationsto", false))
                {
                    result = utils.XmlDataAdapter.attrAsString(node, "back");
					break;
				}
            }

			return result;
        }
	}
}
