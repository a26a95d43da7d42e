/*
 * Collects an item's id, prices, picture and localized texts, either from an MItem and its XML or
 * from a raw XML node. The name uses the key ITEMS_PROD_ID_ plus the id. The description uses
 * ITEMS_ABOUT_ID_ plus the id when the localization contains it, and ABOUT_PRIMIUM_PRODUCT
 * otherwise.
 */
using System.Xml;
using Engine.Localization;
using Models;
using utils;

namespace itemsLib {

	public class ItemData {
		public MItem item;
		public  int id;		
		public int gold;
		public int money;
		public string icon;
		public string pic;
		public string name;
		public string about;
		public string friendsRequestType;

		/// <summary>
		/// 0 is treated as unset.
		/// </summary>
		private int _count;
		/// <summary>
		/// A stored 0 reads as 1, so an item without a count counts as one.
		/// </summary>
		public int count {
			get {
				return _count != 0 ? _count : 1;
			} 
			set {
				_count = value;
			}
		}
		
		/// <summary>
		/// Leaves count unset, so it reads as 1.
		/// </summary>
		public ItemData(MItem itemM, ILocalization localization) {
			item = itemM;
			id = itemM.code;
			gold =  XmlDataAdapter.attrAsInt(itemM.xml, "gold", false);
			money =  XmlDataAdapter.attrAsInt(itemM.xml, "money", false);
			icon = XmlDataAdapter.attrAsString(itemM.xml, "pic");
			pic = XmlDataAdapter.attrAsString(itemM.xml, "pic");
			name = localization["ITEMS_PROD_ID_" + itemM.code];
			var aboutId = "ITEMS_ABOUT_ID_" + itemM.code;
			about = localization.containsString(aboutId) ? localization[aboutId] : localization["ABOUT_PRIMIUM_PRODUCT"];
		}

		/// <summary>
		/// count comes from countAttributeName when that attribute is non-zero, and from "count"
		/// otherwise. For example, pack="0" with count="5" gives 5; if both are zero, count reads
		/// as 1.
		/// </summary>
		public ItemData(XmlNode itemXML, ILocalization localization, string countAttributeName = "pack")
		{
			id = XmlDataAdapter.attrAsInt(itemXML, "id", false);
			gold = XmlDataAdapter.attrAsInt(itemXML, "gold", false);
			money = XmlDataAdapter.attrAsInt(itemXML, "money", false);
			icon = XmlDataAdapter.attrAsString(itemXML, "pic");
			pic = XmlDataAdapter.attrAsString(itemXML, "pic");
			name = localization["ITEMS_PROD_ID_" + id];
			var aboutId = "ITEMS_ABOUT_ID_" + id;
			about = localization.containsString(aboutId) ? localization[aboutId] : localization["ABOUT_PRIMIUM_PRODUCT"];
			_count = XmlDataAdapter.attrAsInt(itemXML, XmlDataAdapter.attrAsInt(itemXML, countAttributeName, false) != 0 ? countAttributeName : "count", false);
		}


		/// <summary>
		/// Fills the same fields as the first MItem constructor, plus the count attribute of the
		/// item's XML and the request type string.
		/// </summary>
		public ItemData(string friendsRequestType, MItem itemM, ILocalization localization)
		{
			item = itemM;
			id = itemM.code;
			gold = XmlDataAdapter.attrAsInt(itemM.xml, "gold", false);
			money = XmlDataAdapter.attrAsInt(itemM.xml, "money", false);
			icon = XmlDataAdapter.attrAsString(itemM.xml, "pic");
			pic = XmlDataAdapter.attrAsString(itemM.xml, "pic");
			name = localization["ITEMS_PROD_ID_" + itemM.code];
			var aboutId = "ITEMS_ABOUT_ID_" + itemM.code;
			about = localization.containsString(aboutId) ? localization[aboutId] : localization["ABOUT_PRIMIUM_PRODUCT"];
			count = XmlDataAdapter.attrAsInt(itemM.xml, "count", false);
			this.friendsRequestType = friendsRequestType;
		}
	}
}
