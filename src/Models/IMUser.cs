/*
 * Declares the player that windows and models work with: profile, level progress, resources, tasks
 * and chests, unlocks, offers, messages and friend lists. Callers in this document read and write
 * through it. For example, WinTasksModel filters tasks by mapId, adds a task's reward to gold and
 * then calls updateTask. TOfferBuyAgain reads the "c" field of offerBuyAgain. Only the signatures
 * are fixed here; the values come from the implementing class.
 */
using System;
using System.Collections.Generic;
using Engine;
using Kitchen;
using LitJson;

namespace Models
{
    /// <summary>
    /// The player as the rest of the game sees it, built from the authorize reply (init) and kept
    /// up to date from later replies (update); each change raises OnChanged(field, old, new).
    /// </summary>
    public interface IMUser : IObservable
    {
        void init(JsonData result);
        void update(JsonData serverObj);
        void initialization(JsonData friendData, JsonData mapProgres = null);

        /// <summary>
        /// Of the profile and level members, only currentFloor and currentLevelId have setters; the
        /// rest are read-only.
        /// </summary>
        string firstname { get; }
        string imageUrl { get; }
        string bigImageUrl { get; }
        string birthday { get; }
        string serverBirthDay { get; }
        int age { get; }
        int gender { get; }
        bool needSendName { get; }
        int currentFloor { get; set; }

        int level { get; }
        int currentLevelId { get; set; }
        int maxOpenLevelId { get; }
        int maxLevelCount { get; }
        int postBlockLevel { get; }
        int unlockBlockLevel { get; }
        int unlockCount { get; }
        MMap map { get; }
        int getStars(int startLevel, int finishLevel);
        int getLocationScore(string locIdTxt, bool isBonus);
        int getChiefHelpState(int characterID, int levelID);
        JsonData getBonusLevelData(int id);
        JsonData openBonusLevel(int id);
        void updateLevel(MLocation location, int currentLevelGold, int currentLevelStars);
        void updateBonusLevel(MLocation location, int currentLevelGold, int currentLevelStars);

        /// <summary>
        /// Settable: after the server confirms a task reward, WinTasksModel adds the task's reward
        /// here directly and then calls updateTask.
        /// </summary>
        int gold { get; set; }
        int money { get; set; }
        int starKeys { get; set; }
        int energy { get; set; }
        int maxEnergy { get; set; }
        int unlimitedEnergyTime { get; set; }
        int spentMoneyByLevel { get; set; }
        uint hero { get; set; }
        MItems items { get; }
        JsonData tutorialState { get; }

        /// <summary>
        /// WinTasksModel filters this list by Task.mapId and sets isReceivedReward on these same
        /// Task instances, so the window's rows see the change without a copy.
        /// </summary>
        List<Task> tasks { get; }
        List<Task> completeTask { get; }
        /// <summary>
        /// Takes an optional progress; WinTasksModel calls it with no argument after a reward and
        /// ignores the returned string.
        /// </summary>
        string updateTask(kitchenLib.TKitchen.Progress progress = null);
        void updateTasksProgress();
        List<JsonData> chest { get; }
        bool isChestReceived(int id);
        void setChestReceived(int id);
        void updateChestProgress();

        JsonData[] unlocks { get; set; }
        List<JsonData> unlocksHelpers { get; }
        List<JsonData> unlocksAskers { get; }
        void openUnlock();
        void updateLocalData(string messageId);

        JsonData vipStatusInfo { get; set; }
        bool isVipActiveNow { get; }
        bool isPayer { get; set; }
        bool isFbRewardCanBeReceived { get; }
        JsonData actions { get; }
        JsonData dailyBonusData { get; }
        int needShowBDWin { get; }
        List<JsonData> firstOffer { get; }
        bool openFirstOffer { get; }
        JsonData secondOffer { get; }
        JsonData offerAfterLose { get; }
        JsonData offerAfterLoseActive { get; set; }
        JsonData startLvlOffer { get; }
        /// <summary>
        /// TOfferBuyAgain counts the offer as active only when this is non-null and holds a "c"
        /// above 1.
        /// </summary>
        JsonData offerBuyAgain { get; }
        JsonData activeActionsList { get; }
        JsonData inActiveOffers { get; set; }
        bool isOneTimeOfferActive(string offerId);
        Dictionary<Type, object> checkCurrentFBOffer();
        JsonData energySets { get; }
        float bankFactor { get; set; }
        int bankFactorTime { get; set; }
        /// <summary>
        /// A BankNPayOfferModel, whose active() is true while it holds data.
        /// </summary>
        BankNPayOfferModel nPayOfferModel { get; }
        LotteryModel lotteryModel { get; }
        int tournamentGameCounter { get; set; }
        JsonData viralQuestInfo { get; set; }
        void updateViralQuestProgress();

        List<JsonData> gifts { get; }
        List<JsonData> notifyMessages { get; }
        List<JsonData> sendGift { get; }
        List<JsonData> friendsWhoAreAskingForEnergy { get; }
        List<JsonData> friendsWhoHaveHelpedMe { get; }
        List<JsonData> friendsWhomISentEnergyRequest { get; }
        List<JsonData> friendsWhoAreAskingForPremium { get; }
        List<JsonData> friendsWhoHaveHelpedMePremium { get; }
        List<JsonData> friendsWhomISentPremiumRequest { get; }
        int premiumRequestCount { get; }
        int maxAskPremiumItems { get; set; }
        int currentAskPremiumItems { get; set; }
        int haveAsksPremiumItems { get; set; }
        int countMessages { get; }
        void updateMessages();
        /// <summary>
        /// Unlike the friend lists above, appFriends and noAppFriendsOnline have setters and hold
        /// BaseUser rather than JsonData.
        /// </summary>
        List<BaseUser> appFriends { get; set; }
        List<BaseUser> noAppFriendsOnline { get; set; }
        BaseUser getAppFriend(string id);
        List<FriendListData> getFriendsDataForChallenge(string levelID);
    }
}
