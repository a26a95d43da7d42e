/*
 * Contract for the in-shop purchase model: the XML item list, bank shortcuts, buying, and closing
 * with a bought item.
 */
namespace Kitchen
{
	using Engine;
	using System.Collections.Generic;
	using System.Xml;

	public interface IBuyInShopModel : IWindowModel
	{
		List<XmlNode> items { get; }
		void close(Models.MItem boughtItem = null);
		void bankGold();
		void bankMoney();
		void buyItem(XmlNode itemModel);
	}
}
