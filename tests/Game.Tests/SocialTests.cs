/*
 * Two test classes for the social layer. SocialTests builds a Zenject container with what the
 * social manager and FacebookAdapter need, seeds FlashVars USER_ID with a generated guid,
 * subscribes to SocialManager's static login, error, logout and friends events, and calls init.
 * Each test fills FB's account and friend lists before logging in, which decides what the Facebook
 * SDK returns. SocialFriendsTests runs the whole game through GameHost to check how a login leads
 * to a friends request, the split into app friends and the others, and the birthday request. Both
 * Dispose methods reset the FB and ProfileSocial statics, which outlive each test instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Cache;
using Engine.Guid;
using Engine.Localization;
using Engine.Time;
using Facebook.Unity;
using LitJson;
using Models;
using Social;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The social manager and the Facebook adapter as ProjectInstaller binds them, over the
    ///     Facebook SDK's stand-in; the player starts with a local id, as AppConfigurator gives it.
    /// </summary>
    public class SocialTests : TestBase
    {
        /// <summary>
        /// Each test gets a fresh container and therefore fresh singletons. The static FB,
        /// ProfileSocial and SocialManager event state carries over between tests, which is why
        /// Dispose undoes it.
        /// </summary>
        private readonly DiContainer _container = new DiContainer();
        private readonly ISocialManager _socialManager;
        private readonly FlashVars _flashVars;
        /// <summary>
        /// The names of the raised events, in order, so tests can assert both which events fired
        /// and their sequence.
        /// </summary>
        private readonly List<string> _events = new List<string>();

        public SocialTests()
        {
            _container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            _container.Bind<IUserGuidProvider>().To<UserGuidProvider>().AsSingle();
            _container.Bind<FlashVars>().AsSingle();
            // CoroutineHost is a component, so it is created on a new GameObject.
            _container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(new GameObject("project")).AsSingle();
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
            _container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
            _container.Bind<ISocialManager>().To<SocialManager>().AsSingle();
            _container.Bind<ISocialNetwork>().To<FacebookAdapter>().AsSingle();

            _flashVars = _container.Resolve<FlashVars>();
            // USER_ID is set before the social manager is resolved. A refused login leaves
            // getUserId returning this guid.
            _flashVars.setVar(FlashVars.USER_ID, _container.Resolve<IUserGuidProvider>().getGuid());
            _socialManager = _container.Resolve<ISocialManager>();

            // The handlers are added before init, so any event raised during init is recorded too.
            SocialManager.OnLogin += onLogin;
            SocialManager.OnLoginError += onLoginError;
            SocialManager.OnLogout += onLogout;
            SocialManager.OnFriendsLoaded += onFriendsLoaded;
            _socialManager.init();
        }

        public override void Dispose()
        {
            // The events are static. Without unsubscribing, this instance's handlers would keep
            // firing on later tests' logins.
            SocialManager.OnLogin -= onLogin;
            SocialManager.OnLoginError -= onLoginError;
            SocialManager.OnLogout -= onLogout;
            SocialManager.OnFriendsLoaded -= onFriendsLoaded;
            // FB and ProfileSocial are static too. They are reset so that the next test starts
            // logged out, with no account and no friends.
            FB.LogOut();
            FB.account = null;
            FB.friends.Clear();
            FB.invitableFriends.Clear();
            ProfileSocial.userData = null;
            ProfileSocial.appFriends = null;
            ProfileSocial.invitableFriends = null;
            base.Dispose();
        }

        private void onLogin() { _events.Add("login"); }
        private void onLoginError() { _events.Add("loginError"); }
        private void onLogout() { _events.Add("logout"); }
        private void onFriendsLoaded() { _events.Add("friends"); }

        private static FacebookUser user(string id, string firstName)
        {
            // All users share the same last name and birthday.
            // ProfilesOfThePlayerAndFriendsComeInTheGameShape checks that the birthday comes
            // through unchanged.
            return new FacebookUser { id = id, first_name = firstName, last_name = "Cook", birthday = "04/01/1986" };
        }

        private bool login()
        {
            // login is expected to call back before it returns. If it did not, answer stays null
            // and the NotNull assert fails instead of a default being returned.
            bool? answer = null;
            _socialManager.login(success => answer = success);
            Assert.NotNull(answer);
            return answer.Value;
        }

        [Fact]
        public void LoginRaisesOnLoginAndTheAdapterReportsTheFacebookUserId()
        {
            // An account must be set before login: with FB.account left null, login returns false,
            // as LoginTheStandInRefusesRaisesOnLoginError shows.
            FB.account = user("1001", "Ann");
            FB.friends.Add(user("1002", "Bob"));
            FB.invitableFriends.Add(user("AVn-token", "Cid"));
            Assert.False(_socialManager.isLoggedIn);

            Assert.True(login());

            // friends comes right after login, so a single login also loads the friends.
            Assert.Equal(new[] { "login", "friends" }, _events);
            Assert.True(_socialManager.isLoggedIn);
            Assert.Equal("1001", _socialManager.socialNetwork.getUserId());
            // The first social id becomes the owner, so Game sees the same profile.
            Assert.Equal("1001", _flashVars.getVar(FlashVars.OWNER_ID).ToString());
            Assert.Equal("Ann", ProfileSocial.userData.firstname);
            Assert.True(_socialManager.isFriendsLoaded);
            // App friends' ids come first and invitable friends' ids follow, the invite token
            // included.
            Assert.Equal(new[] { "1002", "AVn-token" }, ProfileSocial.getIds());
        }

        [Fact]
        public void LoginTheStandInRefusesRaisesOnLoginError()
        {
            // Read before the refused login to show that the id is still the local one afterwards.
            string localId = _socialManager.socialNetwork.getUserId();

            Assert.False(login());

            Assert.Equal(new[] { "loginError" }, _events);
            Assert.False(_socialManager.isLoggedIn);
            Assert.Equal(localId, _socialManager.socialNetwork.getUserId());
            // OWNER_ID stays empty as long as no login has succeeded.
            Assert.Equal(string.Empty, _flashVars.getVar(FlashVars.OWNER_ID).ToString());
        }

        [Fact]
        public void LogoutRaisesOnLogoutAndForgetsTheFriends()
        {
            FB.account = user("1001", "Ann");
            FB.friends.Add(user("1002", "Bob"));
            login();

            _socialManager.logout();

            // Only the last event is checked, because login raised its own events earlier.
            Assert.Equal("logout", _events[_events.Count - 1]);
            Assert.False(_socialManager.isLoggedIn);
            Assert.False(_socialManager.isFriendsLoaded);
            Assert.Empty(ProfileSocial.getIds());
            bool refused = false;
            // getProfiles takes a success callback and an error callback. While logged out the
            // error callback must run, and the success callback fails the test if reached.
            _socialManager.socialNetwork.getProfiles(new List<string> { "1002" }, data => Assert.Fail("profiles while logged out"), () => refused = true);
            Assert.True(refused);
        }

        [Fact]
        public void ProfilesOfThePlayerAndFriendsComeInTheGameShape()
        {
            FB.account = user("1001", "Ann");
            FB.friends.Add(user("1002", "Bob"));
            FB.invitableFriends.Add(user("AVn-token", "Cid"));
            login();

            JsonData profiles = null;
            // 9999 is neither the player nor a friend nor an invitable friend, so it is left out.
            // The other three come back in the order asked, so profiles holds 1002, AVn-token and
            // 1001.
            _socialManager.socialNetwork.getProfiles(new List<string> { "1002", "AVn-token", "9999", "1001" },
                data => profiles = (JsonData)data, () => Assert.Fail("profiles refused"));

            // As TFriends reads them: each profile initializes a user.
            Assert.Equal(3, profiles.Count);
            var users = new List<BaseUser>();
            foreach (JsonData profile in profiles)
            {
                var friend = new BaseUser(new Log());
                friend.initialization(profile);
                users.Add(friend);
            }
            Assert.Equal(new[] { "1002", "AVn-token", "1001" }, users.ConvertAll(u => u.uid));
            Assert.Equal("Cid", users[1].firstname);
            Assert.Equal("04/01/1986", users[2].birthday);
            Assert.Equal(string.Empty, users[2].bigImageUrl);
        }

        [Fact]
        public void AnotherAccountOnTheDeviceKeepsTheFirstOwnerSoGameSwitchesProfile()
        {
            // Ann's login makes 1001 the owner. After logout Dan logs in: getUserId follows him
            // while OWNER_ID stays 1001, so Game sees a user other than the owner.
            FB.account = user("1001", "Ann");
            login();
            _socialManager.logout();

            FB.account = user("2001", "Dan");
            login();

            Assert.Equal("2001", _socialManager.socialNetwork.getUserId());
            Assert.Equal("1001", _flashVars.getVar(FlashVars.OWNER_ID).ToString());
        }

        [Fact]
        public void ANotificationCallsBackOnlyWhenSentToItsRecipients()
        {
            var sent = new List<string[]>();
            ISocialNetwork network = _socialManager.socialNetwork;
            // While logged out, sending calls back nothing.
            network.sendNotification(string.Empty, "gift", new[] { "1002" }, string.Empty, (id, to) => sent.Add(to));
            Assert.Empty(sent);

            FB.account = user("1001", "Ann");
            login();
            // Logged in, an empty recipient list still calls back nothing.
            network.sendNotification(string.Empty, "gift", new string[0], string.Empty, (id, to) => sent.Add(to));
            network.sendNotification(string.Empty, "gift", new[] { "1002", "1003" }, string.Empty, (id, to) => sent.Add(to));

            // Assert.Single returns the only recorded call, whose recipients must be exactly those
            // passed.
            Assert.Equal(new[] { "1002", "1003" }, Assert.Single(sent));
        }
    }

    /// <summary>
    ///     Friends in the started game: a login through the social manager makes TFriends ask the
    ///     server stand-in for the friends' progress and split them into app friends and the others.
    /// </summary>
    public class SocialFriendsTests : TestBase
    {
        public override void Dispose()
        {
            // The same static reset as in SocialTests, since these tests log in through the game's
            // own social manager.
            FB.LogOut();
            FB.account = null;
            FB.friends.Clear();
            FB.invitableFriends.Clear();
            ProfileSocial.userData = null;
            ProfileSocial.appFriends = null;
            ProfileSocial.invitableFriends = null;
            base.Dispose();
        }

        [Fact]
        public void FriendsComeBackFromTheServerSplitIntoAppFriendsAndTheOthers()
        {
            // Two friends and one invitable friend. The invitable entry's id is a token rather
            // than a user id.
            FB.account = new FacebookUser { id = "555001", first_name = "Ann", last_name = "Cook" };
            FB.friends.Add(new FacebookUser { id = "555002", first_name = "Bob", last_name = "Cook" });
            FB.friends.Add(new FacebookUser { id = "555003", first_name = "Eve", last_name = "Cook" });
            FB.invitableFriends.Add(new FacebookUser { id = "AVn-token", first_name = "Cid", last_name = "Cook" });
            using (var host = new GameHost(_folder))
            {
                // Only Bob plays: the server has his merged progress (2 levels done).
                host.server.setProgress("555002", "{\"p\":{\"m\":[{\"g\":3},{\"g\":2}],\"c\":2,\"bm\":{}}}");
                // Game.instance is null until the game has started, so it is checked before its
                // user.
                Assert.True(host.runUntil(() => app.Game.instance != null && app.Game.instance.user != null));

                bool updated = false;
                // Subscribed before login so the friendsUpdated notice cannot be missed. updated
                // latches true for that key and ignores all others.
                host.container.Resolve<ui.ITFriends>().OnChanged += (key, value, unused) => updated |= key == "friendsUpdated";
                bool? loggedIn = null;
                // The login callback runs before login returns, so loggedIn is already set for the
                // next assert.
                host.container.Resolve<ISocialManager>().login(success => loggedIn = success);
                Assert.True(loggedIn);
                Assert.True(host.runUntil(() => updated));

                var user = app.Game.instance.user;
                // Bob, the only friend with progress stored on the server, is the single app
                // friend. Eve and the invite token land in noAppFriendsOnline in that order.
                var bob = Assert.Single(user.appFriends);
                Assert.Equal("555002", bob.uid);
                // The level is read from the progress stored for Bob.
                Assert.Equal(2, bob.level);
                Assert.Equal(new[] { "555003", "AVn-token" }, user.noAppFriendsOnline.Select(f => f.uid));
                Assert.Equal("Ann", user.firstname);
                // The invite token is not a user id: only the friends' ids go to the server.
                Assert.Equal("555002,555003", Assert.Single(host.server.receivedAt(Net.RequestPrefix.FRIENDS_GET)).form["i"]);
            }
        }

        [Fact]
        public void ASignedInPlayersBirthdayGoesToTheServerAtTheNextStart()
        {
            // A birthday with the year 1988; the second start must send something containing that
            // year.
            FB.account = new FacebookUser { id = "555001", first_name = "Ann", last_name = "Cook", birthday = "03/08/1988" };
            using (var host = new GameHost(_folder))
            {
                Assert.True(host.runUntil(() => app.Game.instance != null && app.Game.instance.user != null));
                // The login result is ignored, and 30 frames let the game handle it before the
                // host is disposed.
                host.container.Resolve<ISocialManager>().login(success => { });
                host.runUntil(() => false, 30);
            }
            // Resets the player loop between the two hosts. PlayerPrefs and the folder are kept,
            // and the second start relies on them.
            UnityEngine.PlayerLoop.Reset();
            using (var host = new GameHost(_folder))
            {
                // The request arrives during the second start, without a new login.
                Assert.True(host.runUntil(() => host.server.receivedAt(Net.RequestPrefix.SEND_BIRTHDAY).Count > 0));
                Assert.Contains("1988", host.server.receivedAt(Net.RequestPrefix.SEND_BIRTHDAY)[0].form["b"]);
            }
        }

        [Fact]
        public void TheServersBirthdayFlagOpensTheGreetingAmongTheStartWindows()
        {
            // The default player data is stored with u.x set to 1, the server's birthday flag in
            // this test, where LocalDataManager loads the player from.
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            player["response"]["u"]["x"] = 1;
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            // The agreement is marked accepted and tutorialStatus is set before the host reads
            // them at start.
            PlayerPrefs.SetInt(Kitchen.AgreementPopupModel.AGREED_KEY, 1);
            PlayerPrefs.SetInt("tutorialStatus", 0);
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TStartScreenWindow)) != null));
                ((Kitchen.IStartScreenModel)ui.findWindow(typeof(Kitchen.TStartScreenWindow)).model).startGame();

                // The greeting opens after startGame, among the windows shown at start.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.THappyBirthdayWindow)) != null));
            }
        }
    }
}
