using System.Collections.Generic;
using System.Xml;
using Engine.Cache;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads tour.xml from the file cache: the tournament's settings as attributes of the "tour"
    /// root (start_time and end_time in unix seconds), and its rewards as "reward" children.
    /// </summary>
    public class TournamentXmlWrapper
    {
        private const string FILE = "tour.xml";

        private readonly IFileCache _fileCache;

        private XmlNode _tourNode;

        public TournamentXmlWrapper(IFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        public void load()
        {
            _tourNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["tour"];
        }

        /// <summary>
        /// 0 when the attribute is missing.
        /// </summary>
        public double getTourAttribute(string name)
        {
            return XmlDataAdapter.attrAsDouble(_tourNode, name);
        }

        /// <summary>
        /// One reward (@id, "item" children with @id and @count) per place, best place first.
        /// </summary>
        public List<XmlNode> getRewards()
        {
            return XmlDataAdapter.getChildrenOfType(_tourNode, "reward");
        }
    }
}
