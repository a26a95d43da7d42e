/*
 * Declares two operations that each take the game's root XmlNode: one to create stubs and one to
 * transform chests.
 */
namespace Xmls
{
    using System.Xml;

    public interface IXmlsAdapter
    {
        void createStubs(System.Xml.XmlNode gameNode);
        void transformChests(System.Xml.XmlNode gameNode);
    }
}
