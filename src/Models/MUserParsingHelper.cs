/*
 * Turns server JSON and game XML into model objects. unlockCountSet and parseBonusLevels read JSON
 * alone. parseTasks walks the XML maps node, builds one Task per listed task id and attaches the
 * matching JSON progress entry when there is one. Task reads its limits from XML attributes and
 * its progress from that JSON, while TaskChest builds its reward list from XML only. Malformed
 * numeric ids make int.Parse throw rather than being skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using LitJson;
using utils;
using Xmls;

namespace Models
{
    public static class MUserParsingHelper
    {
        /// <summary>
        /// Scans entries in order and sets unlock to the index of the last entry reached before the
        /// first count whose text is "0". Each entry is an object whose values are arrays. Every
        /// element read sets unlock to the current index, and a zero sets it to that index minus
        /// one and stops. Example: [{"14":[1,1]},{"15":[1,0]}] gives 1 at the first element of
        /// entry 1, then 0 when its zero is hit. A zero in entry 0 gives -1, and an empty array
        /// gives 0.
        /// </summary>
        public static void unlockCountSet(JsonData[] value, out int unlock)
        {
            unlock = 0;
            for (int kitchenIndex = 0; kitchenIndex < value.Length; kitchenIndex++)
            {
                IDictionary itemIDs = (IDictionary)value[kitchenIndex];
                ICollection itemIDKeys = itemIDs.Keys;

                foreach (string itemIDString in itemIDKeys)
                {
                    IList unlockList = (IList)itemIDs[itemIDString];
                    for(int num = 0; num < unlockList.Count; num++)
                    {
                        JsonData countJson = value[kitchenIndex][itemIDString][num];
                        string zeroCount = countJson.ToString();
                        long count = Convert.ToInt64(countJson.ToString());
                        // The check compares text, so only a count serialized exactly as 0 stops
                        // the scan.
                        if(zeroCount == "0")
                        {
                            unlock = kitchenIndex - 1;
                            return;
                        }
                        unlock = kitchenIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from numeric level id to that level's JSON. Keys such as "a1" and "b1" both
        /// become 1, and the second Dictionary.Add then throws ArgumentException. An empty object
        /// yields an empty map.
        /// </summary>
        public static Dictionary<int, JsonData> parseBonusLevels(JsonData value)
        {
            Dictionary<int, JsonData> levels = new Dictionary<int, JsonData>();
            IDictionary dict = (IDictionary)value;

            if (dict.Count > 0)
            {
                foreach (string levelKey in dict.Keys)
                {
                    levels.Add(getBonusLevelId(levelKey), value[levelKey]);
                }
            }

            return levels;
        }

        /// <summary>
        /// Drops the first character and parses the rest, so "x12" gives 12. A one-character key
        /// leaves an empty string, which int.Parse rejects with FormatException, and an empty key
        /// makes Substring throw.
        /// </summary>
        private static int getBonusLevelId(string levelKey)
        {
            return int.Parse(levelKey.Substring(1));
        }

        /// <summary>
        /// Map ids are the zero-based positions of the children under the maps node, not
        /// attributes, so reordering those nodes changes which JSON entry each task reads. Example:
        /// map 0 listing "3, 5" adds tasks 3 and 5 with mapId 0. Their progress comes from
        /// data["0"]["3"] and data["0"]["5"], or is null when either level of that lookup is
        /// missing.
        /// </summary>
        public static List<Task> parseTasks(JsonData data, GameXmlWrapper gameXML)
        {
            List<Task> tasks = new List<Task>();
            XmlNode maps = gameXML["maps"];
            int numMapsChildren = maps.ChildNodes.Count;
            int mapIndex = 0;
            for (; mapIndex < numMapsChildren; mapIndex++)
            {
                XmlNode map = maps.ChildNodes[mapIndex];
                string mapIdStr = mapIndex.ToString();
                string[] taskIdsStr = XmlDataAdapter.attrAsString(map["tasks"], "id").Split(',');
                int numTaskIds = taskIdsStr.Length;
                for (int taskIndex = 0; taskIndex < numTaskIds; taskIndex++)
                {
                    // Trimming allows spaces after commas; the trimmed text is used both as the
                    // JSON key and as the XML lookup value.
                    string taskIdStr = taskIdsStr[taskIndex].Trim();
                    Task task = new Task(int.Parse(taskIdStr), mapIndex, getTaskXml(taskIdStr, gameXML), JsonDataAdapter.hasOwnProperty(data, mapIdStr) && JsonDataAdapter.hasOwnProperty(data[mapIdStr], taskIdStr) ? data[mapIdStr][taskIdStr] : null);
                    tasks.Add(task);
                }
            }

            return tasks;
        }

        /// <summary>
        /// Compares the id attribute text with taskId as strings, so "05" would not match "5".
        /// </summary>
        private static XmlNode getTaskXml(string taskId, GameXmlWrapper gameXML)
        {
            return XmlDataAdapter.findChild(gameXML["tasks"], x => XmlDataAdapter.attrAsString(x, "id") == taskId);
        }
    }

    /// <summary>
    /// One task of a map. Limits come from XML attributes, and player state comes from the server
    /// JSON object, where "c" fills progress and a nonzero "s" sets isReceivedReward. Without
    /// server data, progress stays 0 and isReceivedReward stays false.
    /// </summary>
    public class Task
    {
        public readonly int id;
        public readonly XmlNode xml;
        public readonly int mapId;
        public readonly int need;
        public readonly int reward;
        public readonly string needType;
        public readonly string pic;

        public int progress;
        public bool isReceivedReward;

        /// <summary>
        /// True once progress reaches need, so a task with need 0 counts as complete even with no
        /// server data.
        /// </summary>
        public bool complete
        {
            get { return progress >= need; }
        }

        public Task(int taskId, int mapId, XmlNode xmlData, JsonData serverData)
        {
            id = taskId;
            this.mapId = mapId;
            xml = xmlData;
            need = XmlDataAdapter.attrAsInt(xml, "need", false);
            reward = XmlDataAdapter.attrAsInt(xml, "reward", false);
            needType = XmlDataAdapter.attrAsString(xml, "needType");
            pic = XmlDataAdapter.attrAsString(xml, "pic");

            if (serverData != null)
            {
                progress = (int)serverData["c"];
                isReceivedReward = (int)serverData["s"] != 0;
            }
        }
    }

    public class TaskChest
    {
        public class Reward
        {
            public readonly string id;
            public readonly int count;

            public Reward(string id, int count)
            {
                this.id = id;
                this.count = count;
            }
        }

        public int id;
        public int money;
        public int gold;
        public int keys;
        public int energy;

        public List<Reward> rewards = new List<Reward>();

        public TaskChest(XmlNode xml)
        {
            List<XmlNode> childNodes = XmlDataAdapter.getChildrenOfType(xml["sub"], "reward");
            int numChildren = childNodes.Count;
            for (int i = 0; i < numChildren; i++)
            {
                XmlNode node = childNodes[i];
                string rewardId = XmlDataAdapter.attrAsString(node, "id");
                // For example, a reward with id="energy" and count="5" becomes Reward("999", 5).
                // Any id other than keys or energy, numeric or not, is kept as written.
                switch (rewardId)
                {
                    case "keys":
                        rewardId = "900";
                        break;
                    case "energy":
                        rewardId = "999";
                        break;
                }

                rewards.Add(new Reward(rewardId, XmlDataAdapter.attrAsInt(node, "count", false)));
            }
        } 
    }
}
