/*
 * Window model contract listing the new technics XML items, with close and go-to-shop actions.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using System.Xml;
	using Engine;

	public interface INewTechnicsModel : IWindowModel
	{
		List<XmlNode> items { get; }
		void close();
		void toShop();
	}
}
