/*
 * Keeps the player's resource fields in the user block and records every edit. Each setter goes
 * through set(), which writes the value into userObject and notes it in _changed. save() then
 * sends only the edited fields under "u" in one asyncDataUpdate and empties the record. Reads go
 * through getInt() and get(), which turn a missing field into 0 or null. Blocks outside "u" bypass
 * _changed: writeTopLevel sends them at once, so save() never covers them.
 */
using System.Collections.Generic;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The player's resources on the local server. userObject is the user block "u" of the
    ///     player data; the setters change it and save() writes the changed fields. Active actions,
    ///     the viral quest and the lottery tokens live outside "u" and are written at once.
    /// </summary>
    public abstract class SBaseUser : ISUser
    {
        protected const int ENERGY_RESTORE_TIME = ServerConfig.ENERGY_RESTORE_TIME;

        /// <summary>
        /// Public keys for fields inside the viral quest data, for other server code. This class
        /// only reads and writes that block as a whole.
        /// </summary>
        public const string FIELD_VIRAL_STATUS = "s";
        public const string FIELD_VIRAL_STATUS_TIME = "st";
        public const string FIELD_VIRAL_GROUP_CONNECT = "g";
        public const string FIELD_VIRAL_WALL_POST = "w";
        public const string FIELD_VIRAL_INVITE_FRIENDS = "i";
        public const string FIELD_VIRAL_LEVEL_PASS = "l";

        /// <summary>
        /// Numeric values stored under FIELD_VIRAL_STATUS. They are public for other code, and
        /// nothing in this class checks them.
        /// </summary>
        public const int FIELD_VIRAL_STATUS_START = 0;
        public const int FIELD_VIRAL_STATUS_COMPLETE = 1;
        public const int FIELD_VIRAL_STATUS_REWARD_GET = 2;

        /// <summary>
        /// Keys of the fields inside userObject. The KEY_ constants instead name top-level blocks
        /// of the player data, and FIELD_LOTTERY_TOKENS is a field inside the lottery block.
        /// Letters such as "g", "i" and "l" repeat across these groups, but they live in different
        /// objects and do not collide.
        /// </summary>
        private const string FIELD_GOLD = "g";
        private const string FIELD_MONEY = "m";
        private const string FIELD_KEYS = "k";
        private const string FIELD_ENERGY = "e";
        private const string FIELD_ENERGY_TIME = "et";
        private const string FIELD_MAX_ENERGY = "me";
        private const string FIELD_LAST_TIME = "lt";
        private const string FIELD_UNLOCK_LEVELS = "ul";
        private const string FIELD_INFINITY_ENERGY_TIME = "ie";
        private const string FIELD_TOURNAMENT = "tr";
        private const string FIELD_TUTORIAL = "t";
        private const string FIELD_DAILY_COUNTER = "d";
        private const string FIELD_DAILY_RECEIVE = "dr";
        private const string FIELD_DAILY_RECEIVE_DATE = "drt";
        private const string KEY_ACTIVE_ACTIONS = "aa";
        private const string KEY_VIRAL_QUEST = "vq";
        private const string KEY_LOTTERY = "l";
        private const string FIELD_LOTTERY_TOKENS = "c";

        /// <summary>
        /// Maps each field edited since the last save() to its latest value. Setting the same field
        /// twice before saving overwrites the entry, so only the final value is sent.
        /// </summary>
        private readonly Dictionary<string, object> _changed = new Dictionary<string, object>();

        public JsonData userObject { get; set; }

        /// <summary>
        /// Implemented by a subclass; this class supplies only the raw field accessors and save().
        /// </summary>
        public abstract void addBonus(System.Xml.XmlNode bonus);
        public abstract void addLotteryTokens(int value);
        public abstract void addProductsForNewest(int openLevel);
        public abstract void decEnergy(int value);
        public abstract void decGold(int value);
        public abstract void decKeys(int value);
        public abstract void decMoney(int value);
        public abstract void addEnergy(int value);
        public abstract void addGold(int value);
        public abstract void addInfinityEnegryTime(int count);
        public abstract void addKeys(int value);
        public abstract void addMoney(int value);
        public abstract void addTournamentResource(int value);
        public abstract uint getHero();
        public abstract JsonData getActiveActionData();
        public abstract JsonData getVIPfield(string field);
        public abstract JsonData getVip();
        public abstract void setHero(uint hero);
        public abstract void updateEnergy();
        public abstract void updateTutorialNew(JsonData updated);
        public abstract void setVip(JsonData updated);
        public abstract bool vipIsActive();

        /// <summary>
        /// The int getters use getInt, so an absent field reads as 0: a player with no "g" yet has
        /// 0 gold. The setters do no range checks and store any value as given.
        /// </summary>
        public int getGold() { return getInt(FIELD_GOLD); }
        public void setGold(int value) { set(FIELD_GOLD, value); }

        public int getMoney() { return getInt(FIELD_MONEY); }
        public void setMoney(int value) { set(FIELD_MONEY, value); }

        public int getKeys() { return getInt(FIELD_KEYS); }
        public void setKeys(int value) { set(FIELD_KEYS, value); }

        public int getEnergy() { return getInt(FIELD_ENERGY); }
        public void setEnergy(int energy) { set(FIELD_ENERGY, energy); }

        public int getEnergyTime() { return getInt(FIELD_ENERGY_TIME); }
        public void setEnergyTime(int energyTime) { set(FIELD_ENERGY_TIME, energyTime); }

        public int getMaxEnergy() { return getInt(FIELD_MAX_ENERGY); }
        public void setMaxEnergy(int energy) { set(FIELD_MAX_ENERGY, energy); }

        public int getLastTime() { return getInt(FIELD_LAST_TIME); }
        public void setLastTime(int lastTime) { set(FIELD_LAST_TIME, lastTime); }

        /// <summary>
        /// Unix time at which unlimited energy ends.
        /// </summary>
        public int getInfinityEnegryTime() { return getInt(FIELD_INFINITY_ENERGY_TIME); }
        /// <summary>
        /// SLevelLocation.start charges energy when this value is below the current unix time. An
        /// absent field reads 0, which is earlier than any current time, so energy is charged.
        /// </summary>
        public void setInfinityEnegryTime(int time) { set(FIELD_INFINITY_ENERGY_TIME, time); }

        public int getTournamentResource() { return getInt(FIELD_TOURNAMENT); }
        public void setTournamentResource(int value) { set(FIELD_TOURNAMENT, value); }

        public int getDailyCounter() { return getInt(FIELD_DAILY_COUNTER); }
        public void setDailyCounter(int d) { set(FIELD_DAILY_COUNTER, d); }

        public int getDailyReceive() { return getInt(FIELD_DAILY_RECEIVE); }
        public void setDailyReceive(int dr) { set(FIELD_DAILY_RECEIVE, dr); }

        public int getDailyReceiveDate() { return getInt(FIELD_DAILY_RECEIVE_DATE); }
        public void setDailyReceiveDate(int r) { set(FIELD_DAILY_RECEIVE_DATE, r); }

        /// <summary>
        /// The unlocks [{"levelId":[slot, ...]}], a slot 1 when taken.
        /// </summary>
        public object getUnlockLevels() { return get(FIELD_UNLOCK_LEVELS); }
        /// <summary>
        /// get() returns null when "ul" is absent, so a player with no unlocks gets null from
        /// getUnlockLevels, not an empty list. Setting replaces the whole list and marks it for
        /// save().
        /// </summary>
        public void setUnlockLevels(JsonData data) { set(FIELD_UNLOCK_LEVELS, data); }

        public JsonData getTutorial() { return get(FIELD_TUTORIAL); }
        /// <summary>
        /// set() always records the field, so re-setting the same JsonData instance after editing
        /// it still marks "t" changed.
        /// </summary>
        public void setTutorial(JsonData tutorial) { set(FIELD_TUTORIAL, tutorial); }

        /// <summary>
        /// The active actions {offerId:{time|le|ls}} ("aa" of the player data).
        /// </summary>
        public JsonData getActiveActions()
        {
            // Read from the player data on each call, not from userObject.
            return (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_ACTIVE_ACTIONS);
        }

        public void setActiveActions(JsonData a)
        {
            // Written at once as a top-level key and never added to _changed, so save() neither
            // needs nor includes it.
            writeTopLevel(KEY_ACTIVE_ACTIONS, a);
        }

        /// <summary>
        /// The viral quest in the client's form ("vq" of the player data).
        /// </summary>
        public JsonData getViralQuest()
        {
            return (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_VIRAL_QUEST);
        }

        public void setViralQuest(JsonData a)
        {
            writeTopLevel(KEY_VIRAL_QUEST, a);
        }

        /// <summary>
        /// The lottery fish collected ("l"."c" of the player data); there is a lottery block only
        /// while a lottery runs.
        /// </summary>
        public int getTokens()
        {
            return ((JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_LOTTERY))[FIELD_LOTTERY_TOKENS].toInt();
        }

        public void setTokens(int value)
        {
            // Changes only "c" and writes the whole block back, so the other lottery fields are
            // kept. For example, {"c":3,...} followed by setTokens(5) writes {"c":5,...} under
            // "l".
            JsonData lottery = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_LOTTERY);
            lottery[FIELD_LOTTERY_TOKENS] = value;
            writeTopLevel(KEY_LOTTERY, lottery);
        }

        /// <summary>
        /// Writes the fields changed since the last save into the player data.
        /// </summary>
        public void save()
        {
            // With nothing edited, no update is queued.
            if (_changed.Count == 0)
            {
                return;
            }
            // Sends a copy of _changed, so the Clear below does not empty the dictionary already
            // passed on.
            LocalDataManager.asyncDataUpdate("u", "u", new Dictionary<string, object>(_changed));
            _changed.Clear();
        }

        private int getInt(string field)
        {
            // A missing field gives 0.
            return userObject.hasOwnProperty(field) ? userObject[field].toInt() : 0;
        }

        private JsonData get(string field)
        {
            return userObject.hasOwnProperty(field) ? userObject[field] : null;
        }

        private void set(string field, JsonData value)
        {
            // Keeps userObject current for later reads in the same request, and remembers the
            // field for save().
            userObject[field] = value;
            _changed[field] = value;
        }

        private static void writeTopLevel(string key, JsonData value)
        {
            // Top-level keys use an empty first argument, as in the getDataByKey reads above,
            // while save() passes "u". The dictionary holds just this one key and value.
            LocalDataManager.asyncDataUpdate(string.Empty, key, new Dictionary<string, object> { { key, value } });
        }
    }
}
