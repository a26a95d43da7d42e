using System.Xml;
using Engine.Cache;
using Engine.Time;
using utils;

namespace Xmls
{
    /// <summary>
    /// Reads actions.xml from the file cache: the sales under the "actions" root, each with the
    /// time it starts (start_time, unix seconds) and its reward.
    /// </summary>
    public class ActionsXmlWrapper
    {
        private const string FILE = "actions.xml";

        private readonly IFileCache _fileCache;

        private readonly ITime _time;

        private XmlNode _actionsNode;

        public ActionsXmlWrapper(IFileCache fileCache, ITime time)
        {
            _fileCache = fileCache;
            _time = time;
        }

        public void load()
        {
            _actionsNode = Engine.Utils.loadXmlWithoutComments(_fileCache.getText(FILE))["actions"];
        }

        /// <summary>
        /// The action with this id, or null.
        /// </summary>
        public XmlNode getAction(string id)
        {
            return XmlDataAdapter.findChild(_actionsNode, x => XmlDataAdapter.attrAsString(x, "id") == id);
        }

        /// <summary>
        /// Seconds until the action starts; zero or less once it has started, and negative for an
        /// unknown action (its start reads as 0).
        /// </summary>
        public int getTimeToStartAction(string id)
        {
            return XmlDataAdapter.attrAsInt(getAction(id), "start_time") - _time.unixTimeStamp();
        }
    }
}
