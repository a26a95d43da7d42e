/*
 * Checks localisation, the file cache, the data updater and the scene manager, each built by hand
 * the way the project binds them. Localization reads through the file cache, so texts written to
 * the cache override the ones shipped in Resources until the updater restores them. The updater
 * tests point it either at a port nothing listens on or at FileServer, a local HttpListener that
 * can answer chosen names with 404. runUntilDone pumps player-loop frames until an AsyncProcess
 * finishes, for at most 20 seconds. The scene test swaps the static Resources.rootPath for a
 * temporary folder and restores it in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Engine;
using Engine.Cache;
using Engine.DataUpdater;
using Engine.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Localisation and the language switch, the file cache and the data updater, built as
    ///     ProjectInstaller binds them.
    /// </summary>
    public class LocalizationAndDataTests : TestBase
    {
        private readonly IResourceManager _resourceManager = new ResourceManager("config/resourceManager.json", "", new ResourceLoader(), null, new Log());
        private readonly LanguageSource _languageSource = new LanguageSource();
        private readonly FileCache _fileCache;
        private readonly Localization _localization;

        public LocalizationAndDataTests()
        {
            _fileCache = new FileCache(string.Empty, _resourceManager);
            // Localization reads its text files under "config/" through the file cache, in the
            // language of the language source.
            _localization = new Localization("config/", _languageSource, _fileCache);
        }

        [Fact]
        public void TextsFollowTheActiveLanguageAndItsChange()
        {
            _languageSource.activeLanguage = "en";
            _localization.load();
            Assert.Equal("Update", _localization["UPDATE_BUTTON"]);

            // A listener of the change (TPlaceInfo, the bindings) reads the new language's text.
            string seen = null;
            // The handler gets the field name and the old and new values. Its asserts run inside
            // the setter's call.
            _languageSource.OnChanged += (field, old, value) =>
            {
                Assert.Equal(("activeLanguage", "en", "ru"), (field, old, value));
                seen = _localization["UPDATE_BUTTON"];
            };
            _languageSource.activeLanguage = "ru";

            // seen is already set here because the change event ran during the assignment on the
            // line before.
            Assert.Equal("Обновить", seen);
            Assert.Equal("Обновить", _localization["UPDATE_BUTTON"]);
            Assert.Equal("ru", new LanguageSource().activeLanguage);
        }

        [Fact]
        public void UpdatedTextsWinOverTheShippedOnesUntilRestored()
        {
            _languageSource.activeLanguage = "en";
            var updater = newUpdater();
            // The cached English texts hold only ERROR.
            _fileCache.setText("config/texts_en.json", "{\"ERROR\": \"Oops\"}");

            _localization.load();
            Assert.Equal("Oops", _localization["ERROR"]);
            // The cached file takes the place of the shipped one as a whole; its keys are not
            // merged, so UPDATE_BUTTON is missing.
            Assert.False(_localization.containsString("UPDATE_BUTTON"));

            // restoreAll drops the updated files, so the reload falls back to the shipped "Error".
            updater.restoreAll();
            _localization.load();
            Assert.Equal("Error", _localization["ERROR"]);
        }

        [Fact]
        public void AnUnreachableServerKeepsTheOldFiles()
        {
            _fileCache.setText("game.xml", "<game old=\"1\"/>");
            var updater = newUpdater();
            // closedPort gives a port that was free a moment ago and now has no listener, so the
            // request fails.
            updater.setServerUrl("http://127.0.0.1:" + closedPort() + "/stat/");

            var ap = updater.update();
            runUntilDone(ap);

            Assert.NotNull(ap.error);
            Assert.Equal("<game old=\"1\"/>", _fileCache.getText("game.xml"));
        }

        [Fact]
        public void AnUpdateWritesEveryFileOnlyWhenAllArrive()
        {
            _fileCache.setText("game.xml", "<game old=\"1\"/>");
            var updater = newUpdater();

            // ads.xml gets a 404, so the update fails. game.xml keeps its old text even though the
            // server answered it.
            using (var server = new FileServer("ads.xml"))
            {
                updater.setServerUrl(server.url);
                var ap = updater.update();
                runUntilDone(ap);

                Assert.NotNull(ap.error);
                Assert.Equal("<game old=\"1\"/>", _fileCache.getText("game.xml"));
            }

            // With nothing missing, every file arrives and each one is written.
            using (var server = new FileServer())
            {
                updater.setServerUrl(server.url);
                var ap = updater.update();
                runUntilDone(ap);

                Assert.Null(ap.error);
                Assert.Equal(1f, ap.progress);
                Assert.Equal("<new name=\"game.xml\"/>", _fileCache.getText("game.xml"));
                Assert.Equal("<new name=\"ads.xml\"/>", _fileCache.getText("ads.xml"));
                // These values come from the settings.json body that FileServer builds.
                Assert.Equal(server.url + "logs", updater.logsUrl);
                Assert.Equal(server.url + "installs", updater.installsUrl);
                Assert.Equal(new[] { "tester" }, updater.testerAccounts);
            }
        }

        [Fact]
        public void ASceneLoadIsDoneOnceItsObjectsAreInjectedAndStarted()
        {
            var resources = Path.Combine(_folder, "Resources");
            Directory.CreateDirectory(Path.Combine(resources, "config"));
            Directory.CreateDirectory(Path.Combine(resources, "scene"));
            // scenes.json maps the scene "game" to scene/probe. The prefab JSON lists SceneProbe
            // as a component by its full type name.
            File.WriteAllText(Path.Combine(resources, "config", "scenes.json"), "{\"game\": [\"scene/probe\"]}");
            File.WriteAllText(Path.Combine(resources, "scene", "probe.prefab"), "{\"name\": \"probe\", \"components\": [\"" + typeof(SceneProbe).FullName + "\"]}");
            // Resources.rootPath is static, so the shipped path is saved and put back in finally.
            var shipped = Resources.rootPath;
            Resources.rootPath = resources;
            try
            {
                // The container binds only ILog, which is what SceneProbe's injected field needs.
                var container = new DiContainer();
                container.Bind<ILog>().To<Log>().AsSingle();
                var host = newHost();
                var sceneManager = new Engine.SceneManager("config/scenes.json", new SceneLoader(host), _resourceManager, container, host);

                var ap = sceneManager.loadScene("game", LoadSceneMode.Single);
                runUntilDone(ap);

                // startedInjected is true only if the container injected _log before Start ran.
                Assert.True(UnityEngine.Object.FindObjectOfType<SceneProbe>().startedInjected);
            }
            finally
            {
                Resources.rootPath = shipped;
            }
        }

        private DataUpdater newUpdater()
        {
            return new DataUpdater("config/updatableFiles.json", _resourceManager, _fileCache, newHost(), new Log());
        }

        /// <summary>
        ///     As the project context's, it outlives scene loads.
        /// </summary>
        private static CoroutineHost newHost()
        {
            // DontDestroyOnLoad keeps the host alive through the single-mode scene load it drives.
            var host = new GameObject("host").AddComponent<CoroutineHost>();
            UnityEngine.Object.DontDestroyOnLoad(host.gameObject);
            return host;
        }

        private static void runUntilDone(AsyncProcess ap)
        {
            // Runs one frame per pass with a 1 ms sleep between passes, for at most 20 seconds of
            // wall time.
            var clock = Stopwatch.StartNew();
            while (!ap.isDone && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                PlayerLoop.Frame();
                Thread.Sleep(1);
            }
            // Fails the test if the process did not finish within the time limit.
            Assert.True(ap.isDone);
        }

        private static int closedPort()
        {
            // Port 0 lets the operating system pick a free loopback port. Stopping the listener
            // frees the port again.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        ///     Serves every path under /stat/: settings.json as the updater's settings, the names
        ///     given as missing with 404, any other name as a small XML naming it.
        /// </summary>
        private sealed class FileServer : IDisposable
        {
            /// <summary>
            /// The URL gets a free port when the server is built and ends in "/", as HttpListener
            /// prefixes must.
            /// </summary>
            public readonly string url = "http://127.0.0.1:" + closedPort() + "/stat/";
            private readonly HttpListener _listener = new HttpListener();

            public FileServer(params string[] missing)
            {
                _listener.Prefixes.Add(url);
                _listener.Start();
                // The loop runs on a pool thread, and GetContext blocks until a request arrives.
                Task.Run(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = _listener.GetContext();
                            // The name is the path after the prefix; for example, "/stat/ads.xml"
                            // gives "ads.xml".
                            var name = context.Request.Url.AbsolutePath.Substring("/stat/".Length);
                            if (Array.IndexOf(missing, name) >= 0)
                            {
                                // Missing names get the status code only, with no body.
                                context.Response.StatusCode = 404;
                            }
                            else
                            {
                                var body = name == "settings.json"
                                    ? "{\"logsUrl\": \"" + url + "logs\", \"installsUrl\": \"" + url + "installs\", \"testerAccounts\": [\"tester\"]}"
                                    : "<new name=\"" + name + "\"/>";
                                var bytes = Encoding.UTF8.GetBytes(body);
                                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            }
                            // Closing the response sends it to the client.
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was closed.
                    }
                });
            }

            public void Dispose()
            {
                // Closing the listener makes the blocked GetContext throw, which ends the loop
                // through the catch.
                _listener.Close();
            }
        }
    }

    /// <summary>
    /// The component the probe prefab names. The scene load creates it, and the container injects
    /// it.
    /// </summary>
    public class SceneProbe : MonoBehaviour
    {
        [Inject] private ILog _log;

        public bool startedInjected;

        private void Start()
        {
            // Records whether injection had filled _log by the time Start ran.
            startedInjected = _log != null;
        }
    }
}
