using System.Collections.Generic;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The player's map progress on the local server. progressObject is the progress block "p"
    ///     of the player data: m the levels [{g:gold, s:stars}] by level id, bm the bonus levels,
    ///     c the level being reached, b the last post opened, ch the chef helps [{i, s}], ce the
    ///     chests [{i, t:stars, s:state}], d the level started. The setters change it and save()
    ///     writes the changed fields.
    /// </summary>
    public class SBaseProgress
    {
        /// <summary>
        /// Chef help states as the client reads them: 0 available, 1 received, 2 not yet earned.
        /// </summary>
        public const int CHIEFSHELP_STATUS_RECEIVED = 1;

        protected const string FIELD_MAP = "m";
        protected const string FIELD_BONUS_MAP = "bm";
        protected const string FIELD_LAST_LEVEL = "c";
        protected const string FIELD_BLOCK_POST = "b";
        protected const string FIELD_CHIEF_HELP = "ch";
        protected const string FIELD_CHESTS = "ce";
        protected const string FIELD_STARTED_LEVEL = "d";

        private readonly Dictionary<string, object> _changed = new Dictionary<string, object>();

        private int _passLevelStars;
        private int _mapId;

        public JsonData progressObject { get; set; }

        public JsonData getMap() { return progressObject[FIELD_MAP]; }
        public void setMap(JsonData levels) { set(FIELD_MAP, levels); }

        public JsonData getBonusMap() { return progressObject[FIELD_BONUS_MAP]; }
        public void setBonusMap(JsonData levels) { set(FIELD_BONUS_MAP, levels); }

        public int getLastLevel() { return progressObject[FIELD_LAST_LEVEL].toInt(); }
        public void setLastLevel(int levelId) { set(FIELD_LAST_LEVEL, levelId); }

        public int getBlockPost() { return progressObject[FIELD_BLOCK_POST].toInt(); }
        public void setBlockPost(int id) { set(FIELD_BLOCK_POST, id); }

        public JsonData getChiefHelp() { return progressObject[FIELD_CHIEF_HELP]; }
        public void setChiefHelp(JsonData map) { set(FIELD_CHIEF_HELP, map); }

        public object getChest() { return progressObject[FIELD_CHESTS]; }
        public void setChest(JsonData map) { set(FIELD_CHESTS, map); }

        public int getStartedLevel() { return progressObject[FIELD_STARTED_LEVEL].toInt(); }
        public void setStartedLevel(int id) { set(FIELD_STARTED_LEVEL, id); }

        public int getMapId() { return _mapId; }
        public void setMapId(int i) { _mapId = i; }

        /// <summary>
        /// The stars of the level just finished.
        /// </summary>
        public int getPassLevelStars() { return _passLevelStars; }
        public void setPassLevelStars(int stars) { _passLevelStars = stars; }

        /// <summary>
        /// Clears the stars of the level just finished.
        /// </summary>
        public void setPassLevelStars() { _passLevelStars = 0; }

        /// <summary>
        /// Writes the fields changed since the last save into the player data.
        /// </summary>
        public void save()
        {
            if (_changed.Count == 0)
            {
                return;
            }
            LocalDataManager.asyncDataUpdate("p", "p", new Dictionary<string, object>(_changed));
            _changed.Clear();
        }

        private void set(string field, JsonData value)
        {
            progressObject[field] = value;
            _changed[field] = value;
        }
    }
}
