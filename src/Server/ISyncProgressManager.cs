/*
 * Declares the sync manager's init and forceSync pair, the starting values and ids used by the
 * server layer, and the delegate and enum types for sync errors, sync results and UI refresh
 * requests.
 */
namespace Server
{
    public interface ISyncProgressManager
    {
        void init();
        void forceSync();
    }

    public static class ServerConfig
    {
        /// <summary>
        /// ENERGY_START equals MAX_ENERGY, both 50. Editing one of them without the other breaks
        /// that equality.
        /// </summary>
        public const int MAX_ENERGY = 50;
        public const int ENERGY_RESTORE_TIME = 360;
        public const int GOLD_START = 2200;
        public const int MONEY_START = 0;
        public const int ENERGY_START = 50;
        public const int KEYS_START = 0;
        public const int START_LEVEL_PRODUCTS_MINIMUM = 10;
        /// <summary>
        /// The boost constants go by their values, not their name suffixes: BOOST_4 is 2 and
        /// BOOST_5 is 7.
        /// </summary>
        public const int BOOST_1 = 1;
        public const int BOOST_4 = 2;
        public const int BOOST_5 = 7;
        public const int BOOST_200 = 200;
        public const int BOOST_202 = 202;
        public const int BOOST_204 = 204;
        /// <summary>
        /// The item ids are strings, not ints, so they only match string keys written exactly as
        /// "900", "999", "1000" or "998".
        /// </summary>
        public const string ITEM_KEYS = "900";
        public const string ITEM_ENERGY = "999";
        public const string ITEM_UNLOCK_POSITION = "1000";
        public const string ITEM_PRODUCTS_REQUEST = "998";
    }

    public delegate void SyncProgressManagerErrorEvent(string error);
    public delegate void SyncProgressManagerEvent(bool needViewUpdate);
    public delegate void SyncProgressManagerUiUpdateEvent(ProgressUpdateType type);
    public enum ProgressUpdateType
    {
        /// <summary>
        /// WithoutUi is 0, so default(ProgressUpdateType) and an unassigned field of this type both
        /// mean WithoutUi.
        /// </summary>
        WithoutUi,
        TopPanel,
        DownPanel,
        Chests,
        MainMenu
    }
}
