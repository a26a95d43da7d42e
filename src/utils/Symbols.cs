/*
 * Gathers string keys shared across the UI code into one static class of constants, so callers
 * spell each key the same way. All the values are distinct, but a constant's name and value often
 * differ, so search by the string value when tracing where a key is used. Because they are const,
 * the values are copied into each referencing assembly at compile time, and changing one means
 * rebuilding those callers.
 */
namespace utils
{
    public static class Symbols
    {
        /// <summary>
        /// BACK holds "MainBack", not "Back". Many entries below also differ from their names.
        /// </summary>
        public const string BACK = "MainBack";
        public const string PicGuestNeed = "PicGuestNeed";
        public const string PicGold = "PicGold";
        public const string PicGoldBig = "PicGoldBig";
        public const string PicGoldSmall = "PicGoldSmall";
        public const string PicMoney = "PicMoney";
        public const string PicKitchen = "PicKitchen";
        public const string PicRecipeIcon = "PicRecipeIcon";
        public const string PicItemIcon = "PicItemIcon";
        public const string PicBoosterIcon = "PicBoosterIcon";
        public const string PicMessageBox = "PicMessageBox";
        public const string PicWinGoals = "PicWinGoals";
        public const string PicWinPause = "PicWinPause";
        public const string PicWinLevelEnd = "PicWinLevelEnd";
        public const string PicWinLevelStart = "PicWinLevelStart";
        public const string PicBank = "PicBank";
        public const string PicFriendScore = "PicFriendScore";
        public const string PicWinGate = "PicWinGate";
        public const string PicRewardInf = "PicRewardInf";
        public const string PicAllFriendList = "PicAllFriendList";
        public const string PicAskByeWin = "PicAskByeWin";
        public const string PicErrorWindow = "PicErrorWindow";
        public const string PicDailyBonus = "PicDailyBonus";
        public const string PicBonusFriend = "PicBonusFriend";
        public const string PicBonusIcon = "PicBonusIcon";
        public const string PicUnlockMain = "PicUnlockMain";
        public const string PicOffer1 = "PicOffer1";
        public const string PicOffer2 = "PicOffer2";
        public const string PicBeatFriend = "PicBeatFriend";
        public const string PicWinOffer = "PicWinOffer";
        public const string PicInviteFriends = "PicInviteFriends";
        public const string PicCell = "PicCell";
        public const string PicProgressBar = "PicProgressBar";
        public const string PicPremiumIcon = "PicPremiumIcon";
        /// <summary>
        /// WinOffer1010 lacks the Pic prefix that the neighbouring keys carry.
        /// </summary>
        public const string WinOffer1010 = "WinOffer1010";
        /// <summary>
        /// The four recipe keys differ only in their trailing digit, 0 to 3.
        /// </summary>
        public const string PicRecipe0 = "PicRecipe0";
        public const string PicRecipe1 = "PicRecipe1";
        public const string PicRecipe2 = "PicRecipe2";
        public const string PicRecipe3 = "PicRecipe3";

        public const string UI = "UI";
        public const string FriendMapIcon = "FriendMapIcon";

        /// <summary>
        /// "Girl" is a prefix of "GirlRed", and "Client" is a prefix of "Client4" (CLIENT_MONSTER).
        /// A lookup that matched by prefix rather than by the whole string could not tell these
        /// apart.
        /// </summary>
        public const string GIRL = "Girl";
        public const string GIRL_RED = "GirlRed";
        public const string CLIENT = "Client";
        public const string MaxItem = "MaxItem";
        public const string BuyInNewShop = "BuyInNewShop";
        public const string REQUEST_PROGRESS = "RequestProgress";

        public const string LOADER = "Loader";

        public const string RED_CIRCLE_BUTTON = "RedCircleButton";
        public const string BIG_BUTTON_BASE = "BigButtonBase";
        public const string USE_PREMIUM = "UsePremium";
        public const string USE_BOOSTER = "UseBooster";
        public const string BYE_BUTTON_KEY = "ByeButtonKey";
        public const string PIC_ICON_KEY = "PicIconKey";

        public const string FRIEND_TOOLTIP = "FriendTooltip";
        public const string ITEM_TOOLTIP = "ItemTooltip";
        public const string FRIEND_BIG_ICON = "FriendBigIcon";
        public const string FRIEND_CHEKER = "FriendCheker";
        public const string CHECK_BOX = "checkBox";
        /// <summary>
        /// FRIEND_NAME holds "justTextField", a value that shares nothing with its name.
        /// </summary>
        public const string FRIEND_NAME = "justTextField";
        public const string MESSAGE_WINDOW = "MessageWindow";
        public const string MESSAGE_ITEM = "MessageItem";

        public const string BONUS_LEVEL_START_WINDOW = "BonusLevelStartWindow";

        public const string TASK_ITEM = "TaskItem";
        public const string TUTORIAL_COMPLETE = "TutorialComplete";
        public const string NEW_TECHNICS = "NewTechnics";
        public const string OPEN_ROADBLOCK = "OpenRoadblock";

        public const string WinResultTourney = "WinResultTourney";

        public const string BONUS_LEVEL_REWARD = "BonusLevelReward";

        public const string CLIENT_MONSTER = "Client4";

        public const string ALIEN_RAY = "AlienRay";

        /// <summary>
        /// CONTINUATION_WINDOW holds "PicContinuation", which matches the Pic style of the first
        /// block and not the name.
        /// </summary>
        public const string CONTINUATION_WINDOW = "PicContinuation";

        public const string BOOSTER_TOOLTIP = "boosterTooltip";

        public const string LOADING_RING = "loadingRing";

        /// <summary>
        /// "alien_abduction" is the only value written with an underscore.
        /// </summary>
        public const string ALIEN_ABDUCTION = "alien_abduction";

        public const string OFFER_START_WINDOW = "PicWinOfferStart";
        /// <summary>
        /// picHeart, like LOTTERY_FISH, starts with a lowercase "pic". Ordinal comparison, the
        /// default for string equality in .NET, treats it as different from a "Pic" key.
        /// </summary>
        public const string picHeart = "picHeart";

        /// <summary>
        /// The value names an animation ("LevelGoalsAnimation") although the constant says popup.
        /// </summary>
        public const string LEVEL_GOALS_POPUP = "LevelGoalsAnimation";

        /// <summary>
        /// These three values rearrange or replace their names. "PicBankNew" also begins with the
        /// whole of "PicBank".
        /// </summary>
        public const string NEW_WINDOW_BUY_ENERGY = "PicNewBuyEnergyWin";
        public const string FREE_MONEY_WINDOW = "PicPromoWin";
        public const string NEW_BANK_WINDOW = "PicBankNew";
        public const string LOBBY_ARROW = "LobbyArrow";

        public const string ChoiceHero = "ChoiceHero";
        public const string checkmark = "checkmark";
        public const string HeroContent = "HeroContent";

        public const string COOKIES_SHAPE_POPUP = "CookiesShapePopup";

        public const string CHIEF_BONUS_WINDOW = "ChiefBonusWindow";

        public const string WARNING_UPDATE_WINDOW = "WarningUpdateWindow";

        public const string CHEST_OPEN_WINDOW = "ChestOpenWindow";

        /// <summary>
        /// The window writes the count as a digit ("Pic3ItemCarryWin"), while THREE_ITEM_CARRY
        /// below holds "itemCarryCook".
        /// </summary>
        public const string WND_THREE_ITEM_CARRY = "Pic3ItemCarryWin";

        public const string THREE_ITEM_CARRY = "itemCarryCook";
        public const string LABEL_NEW_DISH = "labelNewDish";
        public const string TOURIST_GUESTS = "touristChestGuests";
        public const string TOURIST_TIME = "touristChestTime";
        public const string MESSAGE_TOOLTIP = "tooltipMessages";
        public const string CHINESE_SCROLL = "chineseScroll";
        public const string HINT_WINDOW = "HintWindow";

        public const string START_OFFER_BTN = "startOfferButton";
        public const string BEGINNERS_KIT_BTN = "beginnersKitButton";

        /// <summary>
        /// POPUP_LEVEL_COMPLETE ("PicLevelComplete") and ENERGY_DECREMENT
        /// ("PicStartEnergyDecrement") keep the Pic prefix that their names drop.
        /// </summary>
        public const string POPUP_LEVEL_COMPLETE = "PicLevelComplete";

        public const string ENERGY_DECREMENT = "PicStartEnergyDecrement";

        public const string REMARKETING_WINDOW = "RemarketingWin";
        public const string SOUND_PANEL_TUTOR = "soundPanel";

        /// <summary>
        /// PLAYER_TOURNEY holds the generic "PlayerItem".
        /// </summary>
        public const string PLAYER_TOURNEY = "PlayerItem";

        public const string TOURNAMENT_INFO = "PicTournamentInfo";
        /// <summary>
        /// "tournamentIncrement" is a prefix of "tournamentIncrementWnd".
        /// </summary>
        public const string TOURNAMENT_INCREMENT = "tournamentIncrement";
        public const string TOURNAMENT_INCREMENT_WND = "tournamentIncrementWnd";
        public const string TOURNAMENT_LOBBY = "tournamentLobby";

        public const string UPGRADE_ITEM = "upgradeItem";
        public const string SHOP_ITEM = "ShopItem";
        public const string LOTTERY_FISH = "picLotteryFish";
    }
}
