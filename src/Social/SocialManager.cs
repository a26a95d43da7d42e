/*
 * Drives the bound social network for the game. init restores a kept session, and login runs the
 * network login. Either way onLoggedIn asks for the profile, raises OnLogin, answers the caller
 * and then loads friends into ProfileSocial, raising OnFriendsLoaded. logout clears ProfileSocial
 * and the friends flag. The events are static, so handlers attached once hear every instance.
 */
namespace Social
{
    using System;

    /// <summary>
    /// Front for the bound social network: logs in and out, loads the player's profile and friends
    /// into ProfileSocial and tells the game through its static events.
    /// </summary>
    public class SocialManager : ISocialManager
    {
        public static event SocialManagerEventHandler OnLogin;
        public static event SocialManagerEventHandler OnLoginError;
        public static event SocialManagerEventHandler OnLogout;
        public static event SocialManagerEventHandler OnFriendsLoaded;

        private readonly ISocialNetwork _socialNetwork;

        public SocialManager(ISocialNetwork socialNetwork)
        {
            _socialNetwork = socialNetwork;
        }

        public ISocialNetwork socialNetwork
        {
            get { return _socialNetwork; }
        }

        public bool isLoggedIn
        {
            get { return _socialNetwork.isLoggedIn(); }
        }

        /// <summary>
        /// This becomes true when a friends load completes and false again on logout.
        /// </summary>
        public bool isFriendsLoaded { get; private set; }

        /// <summary>
        /// A session the network kept from before counts as a login.
        /// </summary>
        public void init()
        {
            _socialNetwork.init(initialized =>
            {
                // When the network failed to initialize, nothing more happens.
                if (!initialized)
                {
                    return;
                }
                _socialNetwork.activateApp();
                if (_socialNetwork.isLoggedIn())
                {
                    // No caller waits here, so only the events report this login.
                    onLoggedIn(null);
                }
            });
        }

        public void login(Action<bool> callback)
        {
            _socialNetwork.login(success =>
            {
                if (success)
                {
                    onLoggedIn(callback);
                    return;
                }
                // A failed login raises OnLoginError, then answers false to a caller if there is
                // one.
                if (OnLoginError != null) OnLoginError();
                if (callback != null) callback(false);
            });
        }

        /// <summary>
        /// The profile is asked first, so that OnLogin finds it; the friends follow.
        /// </summary>
        private void onLoggedIn(Action<bool> callback)
        {
            _socialNetwork.loadCurrentUser(user => ProfileSocial.userData = user);
            if (OnLogin != null) OnLogin();
            if (callback != null) callback(true);
            // Friends are loaded after OnLogin and the caller's answer have run.
            loadFriends();
        }

        public void logout()
        {
            _socialNetwork.logout();
            // The state is cleared before OnLogout, so its handlers see no profile and no friends.
            isFriendsLoaded = false;
            ProfileSocial.userData = null;
            ProfileSocial.appFriends = null;
            ProfileSocial.invitableFriends = null;
            if (OnLogout != null) OnLogout();
        }

        public void loadFriends()
        {
            _socialNetwork.loadFriends((appFriends, invitableFriends) =>
            {
                ProfileSocial.appFriends = appFriends;
                ProfileSocial.invitableFriends = invitableFriends;
                // The flag is set before the event, so handlers see isFriendsLoaded true.
                isFriendsLoaded = true;
                if (OnFriendsLoaded != null) OnFriendsLoaded();
            });
        }

        public void inviteFriend(Action<bool> callback)
        {
            _socialNetwork.inviteFriend(callback);
        }

        public void wallPost(string message, Action callback)
        {
            // Only the description is filled. The callback runs whether or not the post went out,
            // and it is not told which.
            _socialNetwork.wallPost(new WallPostData { linkDescription = message }, posted =>
            {
                if (callback != null) callback();
            });
        }
    }
}
