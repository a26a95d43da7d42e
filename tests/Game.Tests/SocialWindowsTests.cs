using Engine;
using Facebook.Unity;
using Kitchen;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The VIP button and the invite prompt in the started game.
    /// </summary>
    public class SocialWindowsTests : TestBase
    {
        private GameHost _host;
        private IUIManager _ui;

        public override void Dispose()
        {
            _host?.Dispose();
            FB.LogOut();
            FB.account = null;
            FB.friends.Clear();
            base.Dispose();
        }

        /// <summary>Starts the game with the player (the comic marked seen) up to the start screen.</summary>
        private void boot(JsonData player = null)
        {
            if (player != null)
            {
                PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            }
            PlayerPrefs.SetInt(app.PlayerPrefsConstants.COMICS_PREFS_KEY, 1);
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TStartScreenWindow)) != null && TVipStatus.instance != null));
        }

        /// <summary>With a VIP end date in the past the button shows no VIP time and opens the VIP offer.</summary>
        [Fact]
        public void VipButtonWithAPastEndDateOpensTheOffer()
        {
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            player["response"]["u"]["v"] = JsonMapper.ToObject("{\"c\":1000}");
            boot(player);

            TVipStatus.instance.onPress();

            Assert.NotNull(_ui.findWindow(typeof(TBuyVipStatus)));
            Assert.Null(_ui.findWindow(typeof(TUseVipStatus)));
            Assert.False(app.Game.instance.user.isVipActiveNow);
        }

        /// <summary>
        /// Connects from the start screen with Ann, whose friends are Bob (he plays: two levels done)
        /// and Eve, and runs until TFriends reports the friends updated.
        /// </summary>
        private void connect()
        {
            FB.account = new FacebookUser { id = "555001", first_name = "Ann" };
            FB.friends.Clear();
            FB.friends.Add(new FacebookUser { id = "555002", first_name = "Bob" });
            FB.friends.Add(new FacebookUser { id = "555003", first_name = "Eve" });
            _host.server.setProgress("555002", "{\"p\":{\"m\":[{\"g\":3},{\"g\":2}],\"c\":2,\"bm\":{}}}");
            bool updated = false;
            _host.container.Resolve<ui.ITFriends>().OnChanged += (key, value, unused) => updated |= key == "friendsUpdated";

            ((StartScreenView)_ui.findWindow(typeof(TStartScreenWindow)).view).ToggleLogInLogOut();

            Assert.True(_host.runUntil(() => updated));
        }

        /// <summary>
        /// After connecting, the friend bar has a tile per friend: the one who plays shows
        /// his level and a gift button, the other an invite button.
        /// </summary>
        [Fact]
        public void ConnectingFromTheStartScreenGivesTheFriendBarATilePerFriend()
        {
            boot();
            connect();

            var tiles = ui.TDownPanelView.instance.GetComponentInChildren<TListView>().listItems.GetComponentsInChildren<FriendIconRenderData>();
            Assert.Equal(2, tiles.Length);
            Assert.Equal("3", tiles[0].level.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.Equal(new[] { true, false }, new[] { tiles[0].giftButton.activeSelf, tiles[0].inviteButton.activeSelf });
            Assert.Equal(new[] { false, true }, new[] { tiles[1].giftButton.activeSelf, tiles[1].inviteButton.activeSelf });
        }

        /// <summary>
        /// A second connect on the same device fetches the flash vars again while the friends
        /// are asked for; the friends load and no multisession box opens.
        /// </summary>
        [Fact]
        public void ConnectingAgainFromTheStartScreenLoadsTheFriendsWithoutTheMultisessionBox()
        {
            boot();
            connect();
            ((StartScreenView)_ui.findWindow(typeof(TStartScreenWindow)).view).ToggleLogInLogOut();
            app.Game.instance.user.appFriends = null;

            connect();

            Assert.Equal("555002", Assert.Single(app.Game.instance.user.appFriends).uid);
            Assert.Null(_ui.findWindow(typeof(TMessageBoxWindow)));
        }

        /// <summary>The invite prompt's button sends the invite through Facebook and closes.</summary>
        [Fact]
        public void InvitePromptSendsTheInviteAndCloses()
        {
            boot();
            FB.account = new FacebookUser { id = "1001", first_name = "Ann" };
            _host.container.Resolve<Social.ISocialManager>().login(null);
            object answer = null;
            var window = _ui.showWindow(typeof(TInviteFriends), -1, (sender, result) => answer = result);
            _host.frame();

            ((InviteFriendsPopupView)window.view).receivePressed();

            Assert.Equal(InviteFriendsPopupModel.Result.RECEIVE, ((InviteFriendsPopupModel.Result)answer).type);
            Assert.Null(_ui.findWindow(typeof(TInviteFriends)));
        }
    }
}
