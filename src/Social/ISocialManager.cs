/*
 * Declares the social layer in two parts. ISocialManager handles login, friends, invites and wall
 * posts through callbacks. ISocialNetwork is the per-network backend it exposes, and
 * ISocialUserData is the profile shape. SocialNetworkType lists the backends, with EDITOR first,
 * so it is the enum's default value.
 */
namespace Social
{
    using System;
    using System.Collections.Generic;

    public interface ISocialManager
    {
        void init();
        void login(Action<bool> callback);
        void logout();
        void loadFriends();
        void inviteFriend(Action<bool> callback);
        bool isLoggedIn { get; }
        bool isFriendsLoaded { get; }
        void wallPost(string message, Action callback);

        ISocialNetwork socialNetwork { get; }
    }

    public enum SocialNetworkType
    {
        EDITOR,
        OK,
        FB
    }

    public delegate void SocialManagerEventHandler();

    public interface ISocialNetwork
    {
        int networkIdPrefix();
        bool isInitialized();

        void init(Action<bool> callback);

        void activateApp();

        void reportGameLaunched();

        void login(Action<bool> callback);
        void logout();

        /// <summary>
        /// The callback receives FBFriendList first and FBInvitableFriendList second. Those are the
        /// types that getAppFriends and getFriends return below.
        /// </summary>
        void loadFriends(Action<FBFriendList, FBInvitableFriendList> finished);
        void loadUser(string userid, Action<FBUserData> callback);
        void loadCurrentUser(Action<FBUserData> callback);

        void getProfiles(List<string> ids, Action<object> completeHandler, Action errorHandler);
        /// <summary>
        /// callback is optional and defaults to null, so callers that omit it pass null.
        /// </summary>
        void sendNotification(string title, string message, IEnumerable<string> toIds, string type, Action<string, string[]> callback = null);

        void wallPost(WallPostData data, Action<bool> callback);
        void inviteFriend(Action<bool> callback);
        void getAvailableForCall(Action completeHandler, Action errorHandler);

        string getUserId();
        string getAuthKey();
        string getSessionKey();

        bool isLoggedIn();

        bool callFriendActive { get; }

        FBInvitableFriendList getFriends();
        FBFriendList getAppFriends();
    }

    public interface ISocialUserData
    {
        string id { get; set; }
        string name { get; set; }
        string firstname { get; }
        string lastname { get; }
        string locale { get; set; }
        string gender { get; set; }
        string birthday { get; set; }
        string imageUrl { get; set; }
        string bigImageUrl { get; set; }

        /// <summary>
        /// first_name and last_name have no getter, so a value set through them cannot be read back
        /// through these two properties.
        /// </summary>
        string first_name { set; }
        string last_name { set; }

        bool installed { get; set; }
    }
}
