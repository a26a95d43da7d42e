using System.Collections;
using System.Xml;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     Starts and finishes the map levels, and opens the posts between them.
    /// </summary>
    public class SLevelLocation
    {
        private int _givenStars;

        /// <summary>
        /// Takes the level's energy (none while energy is unlimited), notes the level started and
        /// uses one of each item in the comma-separated list.
        /// </summary>
        public void start(int levelId, string itemsList)
        {
            ISUser user = LocalServer.instance.user;
            ISProgress progress = LocalServer.instance.progress;
            progress.checkLevelOnBlock(levelId);

            user.updateEnergy();
            if (user.getInfinityEnegryTime() < LocalServer.instance.unixTime)
            {
                XmlNode location = LocalServer.instance.gameXML.getLocation(levelId.ToString(), false);
                user.decEnergy(location.attrAsInt("energy"));
            }

            progress.setStartedLevel(levelId);
            progress.save();

            SItem items = new SItem();
            items.useItems(itemsList);
            items.save();
        }

        /// <summary>
        /// Adds the gold, records the result, gives the level's bonus on the first win and the
        /// rewards of keysList ({"900":keys, "itemId":count}), and updates the tasks. A win on the
        /// level being reached opens the next one.
        /// </summary>
        public void complete(int levelId, int gold, JsonData tasksList, string keysList, bool statusPassedLevel)
        {
            ISUser user = LocalServer.instance.user;
            ISProgress progress = LocalServer.instance.progress;
            int lastLevel = progress.getLastLevel();

            user.addGold(gold);

            XmlNode bonus = progress.updateMap(levelId, gold, statusPassedLevel);
            _givenStars = progress.getPassLevelStars();

            SItem items = new SItem();
            if (bonus != null)
            {
                user.addBonus(bonus);
                foreach (XmlNode item in bonus.getChildrenAsList())
                {
                    items.addItem(item.attrAsString("id"), item.attrAsInt("count"));
                }
            }

            JsonData rewards = string.IsNullOrEmpty(keysList) ? null : externalLib.Json.ToObject(keysList);
            if (rewards != null && rewards.IsObject)
            {
                foreach (string id in ((IDictionary)rewards).Keys)
                {
                    if (id == SItem.ITEM_KEYS)
                    {
                        user.addKeys(rewards[id].toInt());
                    }
                    else
                    {
                        items.addItem(id, rewards[id].toInt());
                    }
                }
            }
            items.save();

            STask tasks = new STask();
            tasks.updateTasks(tasksList);
            tasks.save();

            progress.save();

            if (progress.getLastLevel() > lastLevel)
            {
                user.addProductsForNewest(progress.getLastLevel());
            }
        }

        /// <summary>
        /// Opens the post for its price in keys.
        /// </summary>
        public void blockPost(int postId)
        {
            XmlNode post = LocalServer.instance.gameXML["posts"].findChild(x => x.attrAsInt("id") == postId);
            LocalServer.instance.user.decKeys(post.attrAsInt("price"));
            LocalServer.instance.progress.updateBlockPost(postId);
            LocalServer.instance.progress.save();
        }

        /// <summary>
        /// The stars of the level finished by complete().
        /// </summary>
        public int getGivenStars()
        {
            return _givenStars;
        }
    }
}
