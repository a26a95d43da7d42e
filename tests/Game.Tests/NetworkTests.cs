using System;
using System.Collections.Generic;
using Engine;
using Engine.Guid;
using Engine.Net;
using Engine.Time;
using GameServerStandIn;
using LitJson;
using Net;
using Server;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The server facade as ProjectInstaller binds it, talking to the remote server's stand-in
    ///     and to a fake local server; the flash vars are seeded from the stand-in, as a run does.
    /// </summary>
    public class NetworkTests : TestBase
    {
        /// <summary>
        /// Frame budget for each wait; every RunUntil is wrapped in Assert.True, so a reply that
        /// never comes fails the test instead of blocking it.
        /// </summary>
        private const int MAX_FRAMES = 600;

        private readonly GameServer _server;
        /// <summary>
        /// Bound by instance below, so each test can read exactly which requests the facade routed
        /// to local handling instead of the network.
        /// </summary>
        private readonly FakeLocalServer _localServer = new FakeLocalServer();
        private readonly DiContainer _container = new DiContainer();
        private readonly IServerFacade _facade;
        private readonly IHTTPService _httpService;
        private readonly FlashVars _flashVars;
        private readonly string _authKey;
        private readonly string _session;

        public NetworkTests()
        {
            _server = GameServer.start();
            PlayerPrefs.SetString(LocalDataManager.FV_KEY, _server.issueFlashVars());

            _container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            _container.Bind<IUserGuidProvider>().To<UserGuidProvider>().AsSingle();
            _container.Bind<FlashVars>().AsSingle();
            _container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(new GameObject("project")).AsSingle();
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IURLRequestExecutor>().To<URLRequestExecutor>().AsSingle().WithArguments(true);
            _container.Bind<IHTTPService>().To<HTTPService>().AsSingle();
            _container.Bind<IServerFacade>().To<ServerFacade>().AsSingle();
            _container.Bind<LogSupport.LogManager>().FromComponentInNewPrefabResource("logManager").AsSingle();
            _container.Bind<LogSupport.LogCodec>().To<LogSupport.LogCodecText>().AsTransient();
            _container.Bind<LogSupport.SendLogController>().AsSingle();
            _container.Bind<LogSupport.Logger>().WithId("fullLogsLogger").AsTransient().WithArguments("logs");
            // The test's own object is handed to whatever asks for ILocalServer, including the
            // facade.
            _container.Bind<ILocalServer>().FromInstance(_localServer);

            _httpService = _container.Resolve<IHTTPService>();
            _facade = _container.Resolve<IServerFacade>();
            _flashVars = _container.Resolve<FlashVars>();
            // Kept from construction so a test can tell the first session apart from one fetched
            // later.
            _authKey = _flashVars.getVar(FlashVars.AUTH_KEY).ToString();
            _session = _flashVars.getVar(FlashVars.SESSION).ToString();
            initialize();
        }

        /// <summary>
        /// As Game does after loading or fetching the flash vars.
        /// </summary>
        private void initialize()
        {
            // The last argument is the attempt count; the retry test shows that 3 means at most
            // three executor calls per send.
            _httpService.init(_flashVars.getVar(FlashVars.AUTH_KEY).ToString(), _flashVars.getVar(FlashVars.SESSION).ToString(), 3);
            // "fb-1" becomes the uid that the first test finds in the request form.
            _facade.initialization("fb-1", _flashVars.getVar(FlashVars.AUTH_KEY).ToString(),
                _flashVars.getVar(FlashVars.REQUEST_URL).ToString(), _flashVars.getVar(FlashVars.URL_FOR_LOGGING).ToString(),
                _flashVars.getVar(FlashVars.SESSION).ToString());
        }

        public override void Dispose()
        {
            // The server is stopped per test, because xUnit builds a fresh instance and a new
            // server for every fact.
            _server.stop();
            // Put back to reachable so that a changed value cannot leave the next test offline.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            base.Dispose();
        }

        [Fact]
        public void WhitelistedRequestReachesTheServerWithAuthKeyAndSession()
        {
            JsonData reply = null;
            // The last argument, the ids to look up, travels as form field "i".
            _facade.friendsGet(data => reply = (JsonData)data, error => Assert.Fail(error), "fb-2,fb-3");

            Assert.True(PlayerLoop.RunUntil(() => reply != null, MAX_FRAMES));
            // Assert.Single checks that exactly one request arrived at this prefix and returns it
            // for the field checks.
            var request = Assert.Single(_server.receivedAt(RequestPrefix.FRIENDS_GET));
            Assert.Equal("POST", request.method);
            Assert.Equal(_authKey, request.form["auth_key"]);
            Assert.Equal(_session, request.form["session"]);
            Assert.Equal("fb-1", request.form["uid"]);
            Assert.Equal("fb-2,fb-3", request.form["i"]);
            // The envelope is taken off: the caller reads "f" at the top.
            Assert.True(reply["f"].IsObject);
            // A friends lookup is remote only; nothing reaches the local server, unlike levelStart
            // in the offline test.
            Assert.Empty(_localServer.requests);
        }

        [Fact]
        public void FlashVarsFromTheServerAreKeptAndTheirNewSessionIsTheOneAccepted()
        {
            Assert.Equal(_server.baseUrl, _flashVars.getVar(FlashVars.REQUEST_URL).ToString());
            // The player signed in elsewhere: this device's fetch takes a new session.
            _server.openOtherSession(_authKey);
            bool updated = false;
            _facade.flashvarsGet(data =>
                {
                    // update both replaces the in-memory vars and writes them back to PlayerPrefs,
                    // as the Contains check below shows.
                    _flashVars.update((JsonData)data);
                    updated = true;
                }, error => Assert.Fail(error),
                _flashVars.getVar(FlashVars.USER_ID).ToString(), LocalDataManager.getOneTimeOffersIds());
            Assert.True(PlayerLoop.RunUntil(() => updated, MAX_FRAMES));

            var request = Assert.Single(_server.receivedAt(RequestPrefix.GET_FLASHVARS));
            Assert.Equal("[]", request.form["o"]);
            string session = _flashVars.getVar(FlashVars.SESSION).ToString();
            Assert.NotEqual(_session, session);
            Assert.Contains(session, PlayerPrefs.GetString(LocalDataManager.FV_KEY));
            Assert.Equal(1, int.Parse(_flashVars.getVar(FlashVars.MERGE_AFTER_LVL_END).ToString()));

            // The old session is refused until the services take the new one.
            var errors = new List<string>();
            bool answered = false;
            // The HTTP service and facade still hold the constructor's session, so this first call
            // ends in the refusal recorded in errors.
            _facade.friendsGet(data => answered = true, errors.Add, "fb-2");
            Assert.True(PlayerLoop.RunUntil(() => errors.Count > 0, MAX_FRAMES));
            // Rerunning initialize passes the new session to the services; the retry is then
            // answered and errors keeps only the single refusal.
            initialize();
            _facade.friendsGet(data => answered = true, errors.Add, "fb-2");
            Assert.True(PlayerLoop.RunUntil(() => answered, MAX_FRAMES));
            Assert.Equal(new[] { "errorCode: 112" }, errors);
        }

        [Fact]
        public void ErrorCode112ReachesOnErrorAndTheServiceListeners()
        {
            _server.openOtherSession(_authKey);
            string error = null;
            string serviceError = null;
            // Subscribed before the call, so the service-level event is caught alongside the
            // per-call error callback.
            _httpService.onError += e => serviceError = e;

            _facade.friendsGet(data => Assert.Fail("answered"), e => error = e, "fb-2");

            Assert.True(PlayerLoop.RunUntil(() => error != null, MAX_FRAMES));
            Assert.Equal("errorCode: 112", error);
            Assert.Equal("errorCode: 112", serviceError);
            // A refusal is an answer: it is not sent again.
            Assert.Single(_server.receivedAt(RequestPrefix.FRIENDS_GET));
        }

        [Fact]
        public void OfflineKeepsGameplayRequestsLocalAndFailsRemoteOnes()
        {
            _facade.setOnlineMode(false);
            int startedLevel = -1;
            // The event is static, so the handler is removed in finally; otherwise later tests
            // would still write to this closure.
            ServerFacade.OnLevenStart += onStart;
            try
            {
                JsonData reply = null;
                string remoteError = null;
                // Level "3" and items "1,7" reach the local request as "l" and "i"; the reply
                // comes from FakeLocalServer's canned answer.
                _facade.levelStart(data => reply = (JsonData)data, error => Assert.Fail(error), "3", "1,7", false, "guid");
                _facade.friendsGet(data => Assert.Fail("answered"), error => remoteError = error, "fb-2");
                // A fixed frame count instead of RunUntil, because part of the check is that
                // nothing ever reaches the remote server.
                PlayerLoop.Frames(10);

                var request = Assert.Single(_localServer.requests);
                Assert.Equal(RequestPrefix.LEVEL_START, request.url);
                Assert.Equal("3", request.data["l"]);
                Assert.Equal("1,7", request.data["i"]);
                // 49 is FakeLocalServer's energy value; the reply is read without its "response"
                // envelope.
                Assert.Equal(49, (int)reply["u"]["e"]);
                // The static start event receives the level as an int parsed from "3".
                Assert.Equal(3, startedLevel);
                // In offline mode a remote request is not sent: it fails at once with
                // OFFLINE_ERROR.
                Assert.Equal(ServerFacade.OFFLINE_ERROR, remoteError);
                Assert.Empty(_server.received);
            }
            finally
            {
                ServerFacade.OnLevenStart -= onStart;
            }

            void onStart(int level)
            {
                startedLevel = level;
            }
        }

        [Fact]
        public void LocalRequestsCarryTheTypesTheExecutersCast()
        {
            // Null callbacks are passed and the data is read right after with no frames stepped,
            // so these local requests are recorded synchronously.
            _facade.levelComplete(null, null, "4", 120, true, "{}", false, "[]", 2, 5);
            // The seventh argument true sends the request to BONUS_LEVEL_COMPLETE, and the null
            // sixth argument reaches it as an empty "t".
            _facade.levelComplete(null, null, "9", 0, false, null, true, "[]", 0, 0);
            _facade.itemsBuy(null, null, "202", true);
            _facade.postOpen(null, null, 3);

            var complete = _localServer.requests[0].data;
            Assert.Equal(RequestPrefix.LEVEL_COMPLETE, _localServer.requests[0].url);
            Assert.IsType<string>(complete["l"]);
            Assert.IsType<string>(complete["t"]);
            Assert.IsType<string>(complete["a"]);
            // The bool true arrives as int 1 in "s" and the last argument 5 as int "f"; the local
            // executers cast these values, so their runtime types are part of the contract.
            Assert.Equal(1, Assert.IsType<int>(complete["s"]));
            Assert.IsType<int>(complete["h"]);
            Assert.Equal(5, Assert.IsType<int>(complete["f"]));

            var bonus = _localServer.requests[1].data;
            Assert.Equal(RequestPrefix.BONUS_LEVEL_COMPLETE, _localServer.requests[1].url);
            Assert.Equal("", Assert.IsType<string>(bonus["t"]));

            Assert.Equal(RequestPrefix.ITEMS_BUY, _localServer.requests[2].url);
            // itemsBuy's bool is sent as int 1 in "u".
            Assert.Equal(1, Assert.IsType<int>(_localServer.requests[2].data["u"]));
            // postOpen's 3 arrives as an int "i".
            Assert.Equal(3, Assert.IsType<int>(_localServer.requests[3].data["i"]));
        }

        [Fact]
        public void TransportErrorsAreTriedAgainUpToTheAttempts()
        {
            // With two failures, calls 1 and 2 report "refused" and call 3 succeeds, which fits
            // within three attempts.
            var executor = new FailingExecutor { failures = 2 };
            var service = new HTTPService(executor, new Log());
            service.init("key", "session", 3);
            object reply = null;
            // The executor never opens the URL, and all retries run inside send, so calls can be
            // counted right after it returns.
            service.send("http://127.0.0.1:1/x", null, data => reply = data, error => Assert.Fail(error));
            Assert.Equal(3, executor.calls);
            Assert.NotNull(reply);

            // Five failures exceed three attempts: all three calls fail and onError fires once,
            // with the last message.
            executor = new FailingExecutor { failures = 5 };
            service = new HTTPService(executor, new Log());
            service.init("key", "session", 3);
            var errors = new List<string>();
            service.send("http://127.0.0.1:1/x", null, data => Assert.Fail("answered"), errors.Add);
            Assert.Equal(3, executor.calls);
            Assert.Equal(new[] { "refused" }, errors);
        }

        [Fact]
        public void ConnectionHelperTellsTheFirstStateAndEachChange()
        {
            var reachability = new FakeReachability { isReachable = true };
            var config = new NetConfig("config/networkConfiguration.json", new ResourceLoader());
            var helper = new CheckConnectionHelper(reachability, _container.Resolve<ICoroutineHost>(), config);
            var changes = new List<object[]>();
            helper.OnChanged += (field, old, now) => changes.Add(new[] { field, old, now });

            // init reports the first state as a change from null to true.
            helper.init();
            PlayerLoop.Frame();
            reachability.isReachable = false;
            // The immediate query reads reachability directly, so it is already false before any
            // scheduled check runs.
            Assert.False(helper.getConnectionSatusImmediately());
            // Each advance past the interval triggers one check: the first reports true to false,
            // the second false to false.
            PlayerLoop.Advance(config.connectionCheckInterval + 0.1f);
            PlayerLoop.Advance(config.connectionCheckInterval + 0.1f);

            // Every check tells the state (its listeners skip an unchanged one).
            Assert.Equal(3, changes.Count);
            Assert.Equal(new object[] { "isOnline", null, true }, changes[0]);
            Assert.Equal(new object[] { "isOnline", true, false }, changes[1]);
            Assert.Equal(new object[] { "isOnline", false, false }, changes[2]);
        }

        private class FakeLocalServer : ILocalServer
        {
            public readonly List<URLRequest> requests = new List<URLRequest>();

            public void init(DiContainer container)
            {
            }

            public void execute(URLRequest request, Action<object, URLRequest> onComplete)
            {
                requests.Add(request);
                // The answer is wrapped in "response" and delivered synchronously inside execute,
                // before it returns.
                onComplete("{\"response\":{\"u\":{\"e\":49,\"et\":0}}}", request);
            }
        }

        private class FailingExecutor : IURLRequestExecutor
        {
            public int failures;
            public int calls;

            /// <summary>
            /// Counts every call; the first failures calls report "refused", and any later call
            /// returns an empty response.
            /// </summary>
            public void excuteRequest(URLRequest request, Action<object> onResult, Action<string> onError)
            {
                calls++;
                if (calls <= failures)
                {
                    onError("refused");
                }
                else
                {
                    onResult("{\"response\":{}}");
                }
            }
        }

        private class FakeReachability : IReachability
        {
            public bool isReachable { get; set; }
        }
    }

    /// <summary>
    ///     The connection state and the multisession error in the running game (GameHost).
    /// </summary>
    public class NetworkGameTests : TestBase
    {
        public override void Dispose()
        {
            // The first test here switches Application.internetReachability off, so it is restored
            // for whatever runs next.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            base.Dispose();
        }

        [Fact]
        public void ALostConnectionIsNoticedAndTheLoginButtonOpensTheNoConnectionWindow()
        {
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<Engine.IUIManager>();
                // The comics window is the first to appear after boot; closing it leaves the start
                // screen on top.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TComicsWindow)) != null));
                ui.closeWindow(ui.findWindow(typeof(Kitchen.TComicsWindow)));
                Assert.True(app.Game.instance.isOnline);

                // The game notices the loss through its own periodic check, so the test waits for
                // isOnline rather than asserting at once.
                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.True(host.runUntil(() => !app.Game.instance.isOnline));
                ((Kitchen.StartScreenView)ui.findWindow(typeof(Kitchen.TStartScreenWindow)).view).ToggleLogInLogOut();
                // While offline, the login toggle opens the no-connection window instead of
                // signing in.
                Assert.NotNull(ui.findWindow(typeof(Kitchen.NoConnectionWindow)));

                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                Assert.True(host.runUntil(() => app.Game.instance.isOnline));
            }
        }

        [Fact]
        public void Error112OpensTheMultisessionBoxWhoseButtonFetchesTheFlashVarsAgain()
        {
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<Engine.IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TComicsWindow)) != null));
                var flashVars = host.container.Resolve<FlashVars>();
                host.server.openOtherSession(flashVars.getVar(FlashVars.AUTH_KEY).ToString());
                // The number of flash-var fetches so far, so the check below can see one new fetch
                // caused by the button.
                int fetched = host.server.receivedAt(RequestPrefix.GET_FLASHVARS).Count;

                host.container.Resolve<IServerFacade>().friendsGet(_ => { }, _ => { }, "fb-2");
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TMessageBoxWindow)) != null));
                var box = ui.findWindow(typeof(Kitchen.TMessageBoxWindow));
                // A multisession refusal is shown as a message box whose close button carries the
                // localized MULTISESSION_BUTTON text.
                Assert.Equal(((Kitchen.IMessageBoxModel)box.model).closeButtonText,
                    host.container.Resolve<Engine.Localization.ILocalization>()["MULTISESSION_BUTTON"]);

                ((Kitchen.MessageBoxView)box.view).okPressed();
                // Pressing the button starts a new flash-var fetch and closes the box.
                Assert.True(host.runUntil(() => host.server.receivedAt(RequestPrefix.GET_FLASHVARS).Count > fetched));
                Assert.Null(ui.findWindow(typeof(Kitchen.TMessageBoxWindow)));
            }
        }
    }
}
