/*
 * Declares the chest collection: init from XML and an IMUser, lookup and addition by id, condition
 * and XML per chest, and updates from user level and stars. length and xmlChestCount are separate
 * counts.
 */
namespace mapLib
{
    using Models;
    using System.Xml;

    public interface IChests
    {
        Chest getChest(int id);
        void addChest(int chestId);
        int getChestCondition(int id);
        XmlNode getChestXml(int chest);
        void init(System.Xml.XmlNode xml, IMUser user);
        void updateChests(int userLevel, int stars);
        int length { get; }
        int xmlChestCount { get; }
        System.Xml.XmlNode xml { get; }
    }
}
