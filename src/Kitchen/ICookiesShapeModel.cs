/*
 * Contract for the cookie shape model: it takes recipe XML and reports a selected product id.
 */
namespace Kitchen
{
	using Engine;
	using System.Xml;

	public interface ICookiesShapeModel : IWindowModel
	{
		XmlNode recipiesXml { get; }
		void setData(XmlNode recipiesXml);
		void close();
		void shapeSelected(int prodId);
	}
}
