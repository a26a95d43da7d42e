using System.Collections.Generic;
using System.Xml;
using Engine.Cache;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads banners.xml from the file cache: the "banner" nodes under the "banners" root.
    /// </summary>
    public class BannersXmlWrapper
    {
        private const string FILE = "banners.xml";

        private readonly IFileCache _fileCache;

        private XmlNode _bannersNode;

        public BannersXmlWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public void load()
        {
            _bannersNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["banners"];
        }

        public List<XmlNode> getBanners()
        {
            return XmlDataAdapter.getChildrenOfType(_bannersNode, "banner");
        }
    }
}
