/*
 * Starts the game in a GameHost over the test's own PlayerPrefs folder and steps frames until a
 * given window opens, then checks which windows the start opened and what the player and the
 * server ended with. On a first start the comic opens over the main menu, and the player begins at
 * level 0 with 2200 gold and 50 energy. A second host over the same folder reads the PlayerPrefs
 * that the first run left, so the comic does not open again. The server's active client version
 * decides whether a non-closable update box opens before the start screen.
 */
using Engine;
using Kitchen;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The start: ProjectInstaller, AppConfigurator and Game's start sequence against the
    ///     server stand-in, as start/ runs it.
    /// </summary>
    public class StartTests : TestBase
    {
        [Fact]
        public void FirstStartShowsTheComicThenTheStartScreenWithANewPlayer()
        {
            // _folder is new and empty for each test, so this host sees a first start.
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                // runUntil returns whether the condition came true. The comic is the last window
                // waited for, so by then the main menu is already open beneath it.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TComicsWindow)) != null));
                Assert.NotNull(ui.findWindow(typeof(MainMenuWindow)));
                var user = app.Game.instance.user;
                Assert.Equal(0, user.level);
                Assert.Equal(2200, user.gold);
                Assert.Equal(50, user.energy);
                // The server must have received at least one request at "/mo/lo" during the start.
                Assert.NotEmpty(host.server.receivedAt("/mo/lo"));

                // The start screen opens only once the comic is closed.
                ui.closeWindow(ui.findWindow(typeof(TComicsWindow)));
                Assert.NotNull(ui.findWindow(typeof(TStartScreenWindow)));
            }
        }

        [Fact]
        public void SecondStartOpensNoComic()
        {
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TComicsWindow)) != null));
                ui.closeWindow(ui.findWindow(typeof(TComicsWindow)));
            }
            // The frame loop is global, so the first host's frame work is cleared before the
            // second host starts.
            UnityEngine.PlayerLoop.Reset();
            // Same _folder as the first host, so its PlayerPrefs file is still there and the comic
            // counts as seen.
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));
                Assert.Null(ui.findWindow(typeof(TComicsWindow)));
            }
        }

        [Fact]
        public void AnOutdatedClientOpensTheUpdateMessageBoxThatOpensTheStore()
        {
            // Application.version is 1.0.0; the server now wants 1.2.0.
            using (var host = new GameHost(_folder, server => server.setActiveClientVersion("1.2.0")))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TMessageBoxWindow)) != null));
                var model = (IMessageBoxModel)ui.findWindow(typeof(TMessageBoxWindow)).model;
                Assert.True(model.disableClose);

                // Answering "ok" opens a URL that contains the bundle id.
                ui.closeWindow(model, "ok");
                Assert.Contains(UnityEngine.Application.openedUrls, url => url.Contains(AppConstants.BUNDLE_ID));
            }
        }

        [Fact]
        public void TheActiveClientVersionOpensNoUpdateMessageBox()
        {
            // A running version equal to the active one passes the check, so the start reaches the
            // start screen with no message box.
            using (var host = new GameHost(_folder, server => server.setActiveClientVersion("1.0.0")))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));
                Assert.Null(ui.findWindow(typeof(TMessageBoxWindow)));
            }
        }
    }
}
