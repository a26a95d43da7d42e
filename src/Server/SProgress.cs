using System.Xml;
using LitJson;
using UnityEngine;
using utils;

namespace Server
{
    /// <summary>
    ///     The rules of the map progress: stars by gold, level results, chests, chef helps and posts.
    /// </summary>
    public class SProgress : SBaseProgress, ISProgress
    {
        private const string FIELD_ID = "i";
        private const string FIELD_STATE = "s";
        private const string FIELD_CHEST_STARS = "t";
        private const string FIELD_LEVEL_GOLD = "g";
        private const string FIELD_LEVEL_STARS = "s";

        /// <summary>
        /// Chest states: 0 locked, 1 open to take, 2 taken.
        /// </summary>
        private const int CHEST_OPEN = 1;

        /// <summary>
        /// Warns when the level lies beyond the next post that is not open yet.
        /// </summary>
        public void checkLevelOnBlock(int levelId)
        {
            XmlNode nextPost = LocalServer.instance.gameXML["posts"].findChild(x => x.attrAsInt("id") == getBlockPost() + 1);
            if (nextPost != null && levelId >= nextPost.attrAsInt("level"))
            {
                Debug.LogWarningFormat("LocalServer :: level {0} is behind closed post {1}", levelId, getBlockPost() + 1);
            }
        }

        /// <summary>
        /// The index of the map (a child of "maps") whose locationsfrom..locationsto holds the last
        /// level; the last map when none does.
        /// </summary>
        public int calculateMapId()
        {
            int lastLevel = getLastLevel();
            XmlNode maps = LocalServer.instance.gameXML["maps"];
            int count = maps.getChildrenAsList().Count;
            for (int i = 0; i < count; i++)
            {
                XmlNode map = maps.getChildrenAsList()[i];
                if (lastLevel >= map.attrAsInt("locationsfrom") && lastLevel <= map.attrAsInt("locationsto"))
                {
                    return i;
                }
            }
            return count - 1;
        }

        /// <summary>
        /// One star for each of star1, star2, star3 that the gold reaches.
        /// </summary>
        public int calculateStartsCount(XmlNode levelData, int gold)
        {
            int stars = 0;
            for (int i = 1; i <= 3; i++)
            {
                if (gold >= levelData.attrAsInt("star" + i))
                {
                    stars = i;
                }
            }
            return stars;
        }

        /// <summary>
        /// Records a finished level: its best gold and stars, the next level when it was the level
        /// being reached and won, and the new stars in the chests of its range. Returns the level's
        /// bonus node when the level is won for the first time, else null.
        /// </summary>
        public XmlNode updateMap(int levelId, int gold, bool statusLevelPass)
        {
            XmlNode location = LocalServer.instance.gameXML.getLocation(levelId.ToString(), false);
            int stars = statusLevelPass ? calculateStartsCount(location, gold) : 0;
            setPassLevelStars(stars);

            JsonData map = getMap();
            int oldStars = 0;
            if (levelId < map.Count)
            {
                JsonData level = map[levelId];
                oldStars = level[FIELD_LEVEL_STARS].toInt();
                level[FIELD_LEVEL_STARS] = Mathf.Max(oldStars, stars);
                level[FIELD_LEVEL_GOLD] = Mathf.Max(level[FIELD_LEVEL_GOLD].toInt(), gold);
            }
            else
            {
                JsonData level = new JsonData();
                level[FIELD_LEVEL_GOLD] = gold;
                level[FIELD_LEVEL_STARS] = stars;
                map.Add(level);
            }
            setMap(map);

            if (levelId == getLastLevel() && stars > 0)
            {
                setLastLevel(levelId + 1);
                setMapId(calculateMapId());
            }
            if (stars > oldStars)
            {
                addChestStars(levelId, stars - oldStars);
            }
            return oldStars == 0 && stars > 0 ? location["bonus"] : null;
        }

        /// <summary>
        /// Sets a chest's state; false when the chest has no entry or already has that state.
        /// </summary>
        public bool updateChest(int id, int status)
        {
            JsonData chest = getChestDataFromList(id);
            if (chest == null || chest[FIELD_STATE].toInt() == status)
            {
                return false;
            }
            chest[FIELD_STATE] = status;
            setChest((JsonData)getChest());
            return true;
        }

        /// <summary>
        /// Sets a chef help's state, adding its entry when missing; false when it already has that
        /// state, so a reward is given once.
        /// </summary>
        public bool updateChiefshelp(int id = -1, int status = -1)
        {
            JsonData helps = getChiefHelp();
            foreach (JsonData help in helps)
            {
                if (help[FIELD_ID].toInt() == id)
                {
                    if (help[FIELD_STATE].toInt() == status)
                    {
                        return false;
                    }
                    help[FIELD_STATE] = status;
                    setChiefHelp(helps);
                    return true;
                }
            }
            JsonData added = new JsonData();
            added[FIELD_ID] = id;
            added[FIELD_STATE] = status;
            helps.Add(added);
            setChiefHelp(helps);
            return true;
        }

        public void createChest(int id, int stars)
        {
            JsonData chest = new JsonData();
            chest[FIELD_ID] = id;
            chest[FIELD_CHEST_STARS] = stars;
            chest[FIELD_STATE] = 0;
            JsonData chests = (JsonData)getChest();
            chests.Add(chest);
            setChest(chests);
        }

        public void updateBlockPost(int id)
        {
            setBlockPost(id);
        }

        /// <summary>
        /// The chest's entry {i, t, s}, or null.
        /// </summary>
        public JsonData getChestDataFromList(int id = -1)
        {
            foreach (JsonData chest in (JsonData)getChest())
            {
                if (chest[FIELD_ID].toInt() == id)
                {
                    return chest;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds stars to each chest whose level_start..level_end holds the level, until it has its
        /// need_stars; then the chest opens.
        /// </summary>
        private void addChestStars(int levelId, int stars)
        {
            foreach (XmlNode node in LocalServer.instance.gameXML["chests"].getChildrenAsList())
            {
                if (levelId < node.attrAsInt("level_start") || levelId > node.attrAsInt("level_end"))
                {
                    continue;
                }
                int id = node.attrAsInt("id");
                if (getChestDataFromList(id) == null)
                {
                    createChest(id, 0);
                }
                JsonData chest = getChestDataFromList(id);
                int need = node.attrAsInt("need_stars");
                if (chest[FIELD_CHEST_STARS].toInt() < need)
                {
                    chest[FIELD_CHEST_STARS] = chest[FIELD_CHEST_STARS].toInt() + stars;
                    if (chest[FIELD_CHEST_STARS].toInt() >= need)
                    {
                        chest[FIELD_STATE] = CHEST_OPEN;
                    }
                    setChest((JsonData)getChest());
                }
            }
        }
    }
}
