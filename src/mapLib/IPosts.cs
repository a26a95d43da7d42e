/*
 * Declares the post collection: lookup, addition with a map id, XML per post, updates from user
 * level, and the active post. length and xmlPostCount are separate counts, and the xml root can be
 * replaced through its setter.
 */
namespace mapLib
{
    using System.Xml;

    public interface IPosts
    {
        Post GetPost(int postId);
        void addPost(int postId, int mapId);
        XmlNode getPostXml(int post);
        void updatePosts(int userLevel);
        Post activePost { get; }
        int length { get; }
        int xmlPostCount { get; }
        System.Xml.XmlNode xml { get; set; }
    }
}
