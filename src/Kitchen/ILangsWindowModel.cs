/*
 * Contract for the language window model: the language XML list, titles, switching and closing.
 */
namespace Kitchen
{
	using Engine;
	using System.Collections.Generic;
	using System.Xml;

	public interface ILangsWindowModel : IWindowModel
	{
		List<XmlNode> langs();
		string getTitle(string lang);
		void changeLang(string langId);
		void close();
	}
}
