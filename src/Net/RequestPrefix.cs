/*
 * Central table of the short path strings that name each server request, plus a fixed subset
 * returned by getWhiteListCommands. The constants are compile-time strings, so the subset array
 * holds the same values and follows any change to a constant.
 */
namespace Net
{
    public static class RequestPrefix
    {
        /// <summary>
        /// Every prefix value in this class is distinct. New ones should stay distinct, since two
        /// names sharing one path could not be told apart by that path.
        /// </summary>
        public const string AUTORIZE = "/a/i";
        public const string FRIENDS_GET = "/f/p";
        public const string LEVEL_START = "/l/s";
        /// <summary>
        /// The executers in Server pass the same letters without slashes to SUtils.debugParams, as
        /// LevelCompleteExecuter does with "lc" for this path.
        /// </summary>
        public const string LEVEL_COMPLETE = "/l/c";
        public const string LEVEL_PASS = "/l/p";
        public const string ITEMS_BUY = "/i/b";
        public const string ITEMS_USE = "/i/u";
        public const string PLAY_TIME_UPDATE = "/p/l";
        public const string HERO_SELECT = "/p/h";
        public const string TUTORIAL_UPDATE = "/p/t";
        public const string POST_OPEN = "/l/b";
        public const string TASK_REWARD_GIVE = "/r/g";
        public const string GIFT_SEND = "/g/s";
        public const string GIFT_GIVE = "/g/r";
        public const string BONUS_LEVEL_START = "/bl/s";
        public const string BONUS_LEVEL_COMPLETE = "/bl/c";
        public const string INVITE_FRIEND = "/f/i";
        public const string UPLOAD_IMAGE = "/w/p";
        public const string DAILY_BONUS = "/d/r";
        public const string UNLOCK_SEND = "/u/s";
        public const string UNLOCK_REQUEST = "/u/r";
        public const string UNLOCK_ACCEPT = "/u/t";
        public const string BUY_SECOND_OFFER = "/o/b";
        public const string ENERGY_REQUEST = "/p/s";
        public const string ENERGY_RESPOND = "/p/r";
        public const string ENERGY_ACCEPT = "/p/k";
        public const string ENERGY_REQUEST_SHOWN = "/p/i";
        public const string LAST_TRANSACTION = "/t/l";
        public const string VIRAL_POST = "/v/p";
        public const string VIRAL_GROUP = "/v/g";
        public const string VIRAL_COMPLETE = "/v/c";
        public const string OFFER_INIT = "/o/i";
        public const string BUY_IN_FB_COMLETE = "/t/e";
        public const string GET_CHIEF_REWARD = "/r/h";
        public const string GET_CHEST_REWARD = "/r/c";
        public const string START_QUIZ_GAME = "/q/s";
        public const string START_QUIZ_ROUND = "/q/o";
        public const string SEND_QUIZ_ANSWER = "/q/a";
        public const string GET_QUIZ_REWARD = "/q/r";
        public const string PREMIUM_REQUEST = "/i/s";
        public const string PREMIUM_RESPOND = "/i/r";
        public const string PREMIUM_ACCEPT = "/i/k";
        public const string PREMIUM_REQUEST_SHOWN = "/i/i";
        public const string UPDATE_USER_INFO = "/p/n";
        public const string UPDATE_PRODUCTS_TIMER = "/p/e";
        public const string NOTIFY_MESSAGE_SHOWN = "/m/r";
        public const string INVITE_FRIEND_FB_RESPOND = "/f/r";
        public const string SAVE_FAKE_OPENING = "/i/o";
        public const string SEND_LOG = "/l/l";
        public const string SEND_BIRTHDAY = "/p/b";
        public const string SEND_NAME_AVATAR = "/p/d";
        public const string GET_TOURNAMENT_REWARD = "/t/r";
        public const string TOURNEY_GET_LIST = "/t/a";
        public const string REQUEST_TYPE_OFFER = "/o/a";
        public const string EXCHANGE_LOTTERY_FISH = "/l/a";
        public const string USE_LOTTERY_TICKET = "/l/g";
        public const string UPDATE_N_PAY_OFFER_DATA = "/b/g";
        public const string GET_N_PAY_BONUS = "/b/c";
        public const string GET_FLASHVARS = "/mo/p";
        public const string GET_FILES_VERSIONS = "/mo/v";
        /// <summary>
        /// /mo/vp and /mo/lo begin with the same text as /mo/v and /mo/l. Any matching done by
        /// prefix rather than by whole string must test the longer path first.
        /// </summary>
        public const string VALIDATE_PURCHASE = "/mo/vp";
        public const string SYNC_PROGRESS = "/mo/s";
        public const string SEND_RESOURCE_LOG = "/mo/l";
        public const string ASK_RESOURCES = "/mo/r";
        public const string FULL_LOGS = "/mo/lo";
        public const string REGISTER_TESTER = "/mo/di";
        public const string SHOP_SALE_BUY = "/s/b";
        public const string SHOP_SALE_GET = "/s/g";

        /// <summary>
        /// Subset of the paths above. Level, item, task reward and quiz paths, among others, are
        /// left out. Being readonly only fixes which array the field points to, not the array's
        /// elements.
        /// </summary>
        private static readonly string[] WHITE_LIST = new[]
        {
            GET_FILES_VERSIONS,
            GET_FLASHVARS,
            SYNC_PROGRESS,
            VALIDATE_PURCHASE,
            FRIENDS_GET,
            SEND_NAME_AVATAR,
            SEND_BIRTHDAY,
            GIFT_SEND,
            GIFT_GIVE,
            INVITE_FRIEND,
            UNLOCK_SEND,
            UNLOCK_REQUEST,
            UNLOCK_ACCEPT,
            ENERGY_REQUEST,
            ENERGY_RESPOND,
            ENERGY_ACCEPT,
            VIRAL_POST,
            VIRAL_COMPLETE,
            PREMIUM_REQUEST,
            PREMIUM_RESPOND,
            PREMIUM_ACCEPT,
            PREMIUM_REQUEST_SHOWN,
            NOTIFY_MESSAGE_SHOWN,
            INVITE_FRIEND_FB_RESPOND,
            GET_TOURNAMENT_REWARD,
            TOURNEY_GET_LIST,
            ENERGY_REQUEST_SHOWN, 
            SEND_RESOURCE_LOG,
            ASK_RESOURCES,
            EXCHANGE_LOTTERY_FISH,
            REGISTER_TESTER,
            USE_LOTTERY_TICKET,
            DAILY_BONUS,
            UPDATE_N_PAY_OFFER_DATA,
            GET_N_PAY_BONUS,
            SHOP_SALE_BUY,
            SHOP_SALE_GET
        };

        /// <summary>
        /// Returns the field's own array, not a copy, so writing to an element changes the list for
        /// every later caller.
        /// </summary>
        public static string[] getWhiteListCommands()
        {
            return WHITE_LIST;
        }
    }
}
