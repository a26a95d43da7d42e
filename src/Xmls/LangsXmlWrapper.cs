using System.Collections.Generic;
using System.Xml;
using Engine.Cache;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads langs.xml from the file cache: the languages offered in the settings, "lang" nodes
    /// under the "langs" root ("type" the locale such as en_US, "id" its id).
    /// </summary>
    public class LangsXmlWrapper
    {
        private const string FILE = "langs.xml";

        private readonly IFileCache _fileCache;

        private XmlNode _langsNode;

        public LangsXmlWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public void load()
        {
            _langsNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["langs"];
        }

        public List<XmlNode> getLangs()
        {
            return XmlDataAdapter.getChildrenOfType(_langsNode, "lang");
        }
    }
}
