/*
 * Declares the contract for a player's progress record: level and map ids, level stars, chests,
 * chief help and bonus-map data, held as LitJson JsonData behind progressObject and paired with a
 * save() call. updateMap takes a level id, gold and a pass flag and returns an XmlNode.
 */
namespace Server
{
    using LitJson;
    using System.Xml;

    public interface ISProgress
    {
        void checkLevelOnBlock(int levelId);
        int calculateMapId();
        int calculateStartsCount(XmlNode levelData, int gold);
        bool updateChest(int id, int status);
        /// <summary>
        /// Both optional parameters default to -1, and getChestDataFromList below does the same.
        /// When called through this interface, C# uses these defaults and not the implementation's,
        /// and fills them in at each call site at compile time.
        /// </summary>
        bool updateChiefshelp(int id = -1, int status = -1);
        void createChest(int id, int stars);
        void updateBlockPost(int id);
        JsonData getChestDataFromList(int id = -1);
        int getLastLevel();
        JsonData getBonusMap();
        int getMapId();
        int getPassLevelStars();
        int getStartedLevel();
        object getChest();
        JsonData getChiefHelp();
        XmlNode updateMap(int levelId, int gold, bool statusLevelPass);
        void save();
        void setBonusMap(JsonData levels);
        void setChest(JsonData map);
        void setChiefHelp(JsonData map);
        void setLastLevel(int levelId);
        void setMapId(int i);
        void setPassLevelStars();
        void setStartedLevel(int id);
        JsonData progressObject { get; set; }
    }
}
