/*
 * Connects the game to Facebook through the SDK. init and login report success through callbacks.
 * A login stores the Facebook user id in the flash vars. loadUser and loadFriends fill two caches
 * keyed by id: one for the player and friends who use the app, one for friends who can be invited.
 * getProfiles answers only from these caches and makes no Graph call, so the profiles are found
 * only after the users were loaded. logout empties both caches.
 */
namespace Social
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Engine;
    using Engine.Localization;
    using Facebook.Unity;
    using LitJson;
    using Zenject;

    /// <summary>
    /// The network through the Facebook SDK. A login makes the Facebook user id the player's
    /// USER_ID (FlashVars.setVar, which also makes the first one the owner), so getUserId reports it;
    /// the player and the friends read from the Graph serve getProfiles; notifications are app
    /// requests and wall posts feed shares.
    /// </summary>
    public class FacebookAdapter : BaseSocialNetwork
    {
        /// <summary>
        /// This query is appended to every Graph path used here, so each user carries the fields
        /// fromGraph reads.
        /// </summary>
        private const string USER_FIELDS = "?fields=id,name,first_name,last_name,gender,birthday,locale,picture";
        private static readonly string[] PERMISSIONS = { "public_profile", "user_friends", "user_birthday" };

        [Inject]
        private readonly ILocalization _localization;

        public FacebookAdapter(ICoroutineHost coroutineHost, FlashVars flashVars) : base(coroutineHost, flashVars)
        {
        }

        public override bool isInitialized()
        {
            return FB.IsInitialized;
        }

        public override bool isLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public override void init(Action<bool> callback)
        {
            // The callback gets whether the SDK ended up initialized, not merely that init
            // finished.
            FB.Init(() => callback(FB.IsInitialized));
        }

        public override void activateApp()
        {
            FB.ActivateApp();
        }

        public override void login(Action<bool> callback)
        {
            FB.LogInWithReadPermissions(PERMISSIONS, result =>
            {
                // A login succeeds only when the SDK is logged in, the result has no error and the
                // user did not cancel.
                bool success = FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
                if (success)
                {
                    // The user id is stored only on success.
                    _flashVars.setVar(FlashVars.USER_ID, AccessToken.CurrentAccessToken.UserId);
                }
                callback(success);
            });
        }

        public override void logout()
        {
            FB.LogOut();
            // The caches are emptied so that profiles from the old session are not served after a
            // new login.
            infoAboutMeAndMyFriends.Clear();
            infoAboutMyFriendsNotApp.Clear();
        }

        public override void loadCurrentUser(Action<FBUserData> callback)
        {
            loadUser("me", callback);
        }

        /// <summary>
        /// Null when the Graph refuses.
        /// </summary>
        public override void loadUser(string userid, Action<FBUserData> callback)
        {
            // The path becomes "/me?fields=…" for the player or "/<id>?fields=…" for another user.
            FB.API("/" + userid + USER_FIELDS, HttpMethod.GET, result =>
            {
                FBUserData user = null;
                if (string.IsNullOrEmpty(result.Error))
                {
                    user = FBUserData.fromGraph(JsonMapper.ToObject(result.RawResult), true);
                    // Every loaded user, the player included, is cached among the users who use
                    // the app, under its Graph id.
                    infoAboutMeAndMyFriends[user.id] = user;
                }
                callback(user);
            });
        }

        /// <summary>
        /// A list the Graph refuses comes back empty.
        /// </summary>
        public override void loadFriends(Action<FBFriendList, FBInvitableFriendList> finished)
        {
            // The two lists are requested one after the other. The invitable list is asked only
            // once the friends answer, and finished runs once, from the inner callback.
            FB.API("/me/friends" + USER_FIELDS, HttpMethod.GET, friends =>
            {
                var appFriends = new FBFriendList { data = users(friends, true) };
                FB.API("/me/invitable_friends" + USER_FIELDS, HttpMethod.GET, invitable =>
                {
                    var invitableFriends = new FBInvitableFriendList { data = users(invitable, false) };
                    // The caches are filled only when both answers are in. A repeated id
                    // overwrites the earlier entry.
                    appFriends.data.ForEach(f => infoAboutMeAndMyFriends[f.id] = f);
                    invitableFriends.data.ForEach(f => infoAboutMyFriendsNotApp[f.id] = f);
                    finished(appFriends, invitableFriends);
                });
            });
        }

        private static List<FBUserData> users(IGraphResult result, bool installed)
        {
            // An error gives an empty list, so loadFriends still finishes.
            if (!string.IsNullOrEmpty(result.Error))
            {
                return new List<FBUserData>();
            }
            // The users are read from the "data" array of the response.
            return JsonMapper.ToObject(result.RawResult)["data"].Cast<JsonData>()
                .Select(u => FBUserData.fromGraph(u, installed)).ToList();
        }

        /// <summary>
        /// The known profiles (the player and the loaded friends) among the ids, as a JSON array of
        /// the game's profile shape.
        /// </summary>
        public override void getProfiles(List<string> ids, Action<object> completeHandler, Action errorHandler)
        {
            // When not logged in, only errorHandler runs.
            if (!FB.IsLoggedIn)
            {
                errorHandler();
                return;
            }
            var profiles = new JsonData();
            profiles.SetJsonType(JsonType.Array);
            foreach (var id in ids)
            {
                FBUserData user;
                // App users are looked up before invitable friends. Ids found in neither cache are
                // skipped, so the array can be shorter than ids. Its order follows ids.
                if (infoAboutMeAndMyFriends.TryGetValue(id, out user) || infoAboutMyFriendsNotApp.TryGetValue(id, out user))
                {
                    profiles.Add(user.toProfile());
                }
            }
            completeHandler(profiles);
        }

        /// <summary>
        /// An app request to the ids; the callback hears only of one that was sent.
        /// </summary>
        public override void sendNotification(string title, string message, IEnumerable<string> toIds, string type,
            Action<string, string[]> callback)
        {
            FB.AppRequest(message, toIds, null, null, null, type, title, result =>
            {
                // The callback may be null. It is skipped on error or cancel.
                if (callback != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    callback(result.RequestID, result.To.ToArray());
                }
            });
        }

        public override void inviteFriend(Action<bool> callback)
        {
            // The request dialog is limited to friends who do not use the app. The callback runs
            // in every case, with false on an error or a cancel.
            FB.AppRequest(_localization["FB_INVITE_MESSAGE"], null, new object[] { "app_non_users" }, callback: result =>
                callback(string.IsNullOrEmpty(result.Error) && !result.Cancelled));
        }

        public override void wallPost(WallPostData data, Action<bool> callback)
        {
            // An empty link or picture url is passed as a null Uri.
            FB.FeedShare(data.toId, uri(data.link), data.linkName, data.linkCaption, data.linkDescription,
                uri(data.picture), data.mediaSource, result => callback(string.IsNullOrEmpty(result.Error) && !result.Cancelled));
        }

        private static Uri uri(string url)
        {
            return string.IsNullOrEmpty(url) ? null : new Uri(url);
        }
    }
}
