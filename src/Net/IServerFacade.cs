/*
 * Declares every request the client makes to the game server, so callers never build addresses or
 * field maps themselves. Setup calls come first. initialization stores the user id and the
 * addresses, updateUrls can later replace the log and install addresses, and setOnlineMode
 * switches remote calls on or off. The request methods take a success callback and an error
 * callback, placed first in all of them except serverTimeUpdate. ServerFacade implements the
 * interface by packing the arguments into short-keyed fields and routing each call.
 */
using System;
using System.Collections.Generic;

namespace Net
{
    /// <summary>
    ///     The game server as the client sees it. Each request gets onSuccess with the reply's
    ///     "response" object as a LitJson.JsonData, or onError with the error text ("errorCode: N"
    ///     for a refusal of the remote server); either callback may be null.
    /// </summary>
    public interface IServerFacade
    {
        /// <summary>
        /// Call before any request. ServerFacade keeps socialUserId (null becomes empty) as the uid
        /// field of remote requests, uses requestUrl as their base address and hands loggingUrl to
        /// the log manager.
        /// </summary>
        void initialization(string socialUserId, string authKey, string requestUrl, string loggingUrl, string session);
        /// <summary>
        /// A null logsUrl keeps the current log address, but installsUrl always replaces the stored
        /// install address, null included.
        /// </summary>
        void updateUrls(string logsUrl, string installsUrl);

        /// <summary>
        /// Offline, the gameplay requests are still answered by the local server and the remote
        /// ones fail at once with onError("offline").
        /// </summary>
        void setOnlineMode(bool online);

        void authorize(Action<object> onSuccess, Action<string> onError, string userId);
        void flashvarsGet(Action<object> onSuccess, Action<string> onError, string userId, object oneTimeOffersIds);
        /// <summary>
        /// progress is sent as JSON unless it is already a string, which is sent as it is. A null
        /// progress is sent as an empty string.
        /// </summary>
        void syncProgress(Action<object> onSuccess, Action<string> onError, object progress, string lastLevelId, int debugMode);

        /// <summary>
        /// levelId must be an integer in text form, because ServerFacade parses it for OnLevenStart
        /// before sending. A non-numeric id therefore throws, and nothing is sent. gameGuid is not
        /// sent for bonus levels.
        /// </summary>
        void levelStart(Action<object> onSuccess, Action<string> onError, string levelId, string itemIds, bool isBonus, string gameGuid);
        /// <summary>
        /// For a bonus level only levelId, gold, tasks and won are sent, so keys, tournamentCount
        /// and lotteryFish are ignored.
        /// </summary>
        void levelComplete(Action<object> onSuccess, Action<string> onError, string levelId, int gold, bool won, string tasks,
            bool isBonus, string keys, int tournamentCount, int lotteryFish);
        void itemsBuy(Action<object> onSuccess, Action<string> onError, string itemId, bool use = false);
        void itemsUse(Action<object> onSuccess, Action<string> onError, string itemId);
        void saveOpenedInterface(Action<object> onSuccess, Action<string> onError, string itemId);
        void postOpen(Action<object> onSuccess, Action<string> onError, int postId);
        void getChestReward(Action<object> onSuccess, Action<string> onError, int chestId);
        void getChiefReward(Action<object> onSuccess, Action<string> onError, int chiefId);
        void getTournamentReward(Action<object> onSuccess, Action<string> onError, int rewardId);
        void taskRewardGive(Action<object> onSuccess, Action<string> onError, int mapId, int taskId);
        void dailyBonus(Action<object> onSuccess, Action<string> onError);
        void updateProductsTimer(Action<object> onSuccess, Action<string> onError);
        void tutorialUpdate(Action<object> onSuccess, Action<string> onError, string tutorial);

        void friendsGet(Action<object> onSuccess, Action<string> onError, string friendIds);
        void sendUserNameAndAvatar(Action<object> onSuccess, Action<string> onError, string name, string avatarUrl);
        void sendBirthday(Action<object> onSuccess, Action<string> onError, string birthday);
        void sendGift(Action<object> onSuccess, Action<string> onError, string gifts);
        void giftGet(Action<object> onSuccess, Action<string> onError, string key, bool accept);
        void unlockSend(Action<object> onSuccess, Action<string> onError, string friendIds);
        void unlockRequest(Action<object> onSuccess, Action<string> onError, string friendId, bool accept);
        void unlockAccept(Action<object> onSuccess, Action<string> onError, string friendId);
        void energySend(Action<object> onSuccess, Action<string> onError, string friendIds);
        void energyRequest(Action<object> onSuccess, Action<string> onError, string friendId, bool accept);
        void energyAccept(Action<object> onSuccess, Action<string> onError, string friendId);
        void energyRequestShown(Action<object> onSuccess, Action<string> onError);
        void premiumRequest(Action<object> onSuccess, Action<string> onError, string friendIds, string itemId);
        /// <summary>
        /// accept is sent exactly as given, whereas the other accept flags are bools turned into 1
        /// or 0.
        /// </summary>
        void premiumSend(Action<object> onSuccess, Action<string> onError, string friendId, int accept);
        void premiumAccept(Action<object> onSuccess, Action<string> onError, string friendId);
        void premiumRequestShown(Action<object> onSuccess, Action<string> onError);
        void notifyMessageShown(Action<object> onSuccess, Action<string> onError, string messageId);
        void useLotteryTicket(Action<object> onSuccess, Action<string> onError);
        void exchangeLotteryFish(Action<object> onSuccess, Action<string> onError);
        void getNPayBonusState(Action<object> onSuccess, Action<string> onError);
        void askResources(Action<object> onSuccess, Action<string> onError);
        void registerTester(Action<object> onSuccess, Action<string> onError, string advertisingId);
        /// <summary>
        /// The fields are posted unchanged to the installs address set by updateUrls, with uid
        /// added.
        /// </summary>
        void sendInstall(Action<object> onSuccess, Action<string> onError, Dictionary<string, string> data);
        /// <summary>
        /// Unlike the other requests, userId comes before the callbacks. The request always goes to
        /// the server time address and never to the local server.
        /// </summary>
        void serverTimeUpdate(string userId, Action<object> onSuccess, Action<string> onError);
    }
}
