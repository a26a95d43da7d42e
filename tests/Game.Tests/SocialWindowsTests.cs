using Engine;
using Facebook.Unity;
using Kitchen;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The VIP button and the invite prompt in the started game (J20, J57).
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

        /// <summary>J20: with a VIP end date in the past the button shows no VIP time and opens the VIP offer.</summary>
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

        /// <summary>J57: the invite prompt's button sends the invite through Facebook and closes.</summary>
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
