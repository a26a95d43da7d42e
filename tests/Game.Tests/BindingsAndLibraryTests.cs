/*
 * Exercises the UI binding components, the name-based resource library and the log-sending path
 * against one DiContainer per test. Each binding test hangs a binding under a window GameObject
 * whose WindowInfo holds a TestModel, injects it, runs one PlayerLoop frame so it reads the model,
 * then changes the model or the UI component and checks the other side follows. The log tests add
 * log bindings themselves, then either capture a real HTTP request on a loopback HttpListener and
 * unzip its body, or check that sending without an address fails. The nested types give the
 * bindings a minimal model, view, presenter and collection item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using app;
using Engine;
using Engine.Bindings;
using Engine.Cache;
using Engine.Localization;
using LogSupport;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    public class BindingsAndLibraryTests : TestBase
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test method, so each test gets a
        /// fresh container and bindings added by bindLogSystem never reach another test.
        /// </summary>
        private readonly DiContainer _container;

        public BindingsAndLibraryTests()
        {
            // The bindings ProjectInstaller makes for these classes.
            _container = new DiContainer();
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
            _container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
            _container.Bind<ILibrary>().To<Library>().AsSingle().WithArguments("config/library.json");
        }

        [Fact]
        public void TextBindingShowsModelPropertyAndFollowsOnChanged()
        {
            var model = new TestModel { title = "Soup" };
            var root = makeWindow(model);
            // The setup callback fills the binding's fields before addBinding injects it.
            var text = addBinding<Text, TextBinding>(root, b =>
            {
                b.valueSourceType = ValueSourceType.model;
                // listenField: the model is expected to push later changes, so the assignment
                // below must update the text with no extra frame, through the OnChanged raised by
                // the title setter.
                b.updateType = UpdateType.listenField;
                b.bindingDesc = new TextBindigDesc { bindingType = TextBindingType.valueAsString, valuePropertyName = new[] { "title" } };
            });

            // The first frame is what copies the model value into the text.
            PlayerLoop.Frame();
            Assert.Equal("Soup", text.text);

            model.title = "Pie";
            Assert.Equal("Pie", text.text);
        }

        [Fact]
        public void TextBindingRedrawsLocalizedTextOnLanguageChange()
        {
            var languageSource = _container.Resolve<ILanguageSource>();
            languageSource.activeLanguage = "en";
            var root = makeWindow(new TestModel());
            var text = addBinding<Text, TextBinding>(root, b =>
            {
                b.valueSourceType = ValueSourceType.model;
                // simpleText shows the localized string for stringId rather than a model value, so
                // the property list is empty.
                b.bindingDesc = new TextBindigDesc { bindingType = TextBindingType.simpleText, stringId = "ERROR", valuePropertyName = new string[0] };
            });
            PlayerLoop.Frame();
            Assert.Equal("Error", text.text);

            // No frame runs here: setting activeLanguage alone must redraw the text.
            languageSource.activeLanguage = "ru";
            Assert.Equal("Ошибка", text.text);
        }

        [Fact]
        public void CollectionBindingClonesChildZeroAndHidesSpareItems()
        {
            var model = new TestModel { items = new List<string> { "a", "b", "c" } };
            var root = makeWindow(model);
            var list = new GameObject("list");
            list.transform.SetParent(root.transform, false);
            // The template is the list's only child; three items are expected to give exactly
            // three children named item_0 to item_2, so the template itself becomes item_0 and
            // only two clones are made.
            var template = new GameObject("template");
            template.AddComponent<TestItem>();
            template.transform.SetParent(list.transform, false);
            var binding = list.AddComponent<CollectionBinding>();
            binding.valuePropertyName = "items";
            // CollectionBinding has no paired UI component, so it is added and injected by hand
            // instead of through addBinding.
            _container.Inject(binding);

            PlayerLoop.Frame();
            Assert.Equal(3, list.transform.childCount);
            for (var i = 0; i < 3; i++)
            {
                var item = list.transform.Find("item_" + i);
                Assert.Equal(model.items[i], item.GetComponent<TestItem>().data);
                Assert.True(item.gameObject.activeSelf);
            }

            // Shrinking to one item keeps the child count at 3: spare items are expected to be
            // deactivated, not destroyed, while item_0 takes the new data.
            model.items = new List<string> { "d" };
            Assert.Equal(3, list.transform.childCount);
            Assert.Equal("d", list.transform.Find("item_0").GetComponent<TestItem>().data);
            Assert.False(list.transform.Find("item_1").gameObject.activeSelf);
            Assert.False(list.transform.Find("item_2").gameObject.activeSelf);
        }

        [Fact]
        public void InputFieldBindingSavesEditsAsIntAndUnparsableTextAsZero()
        {
            var model = new TestModel { count = 5 };
            var root = makeWindow(model);
            var field = addBinding<InputField, InputFieldBinding>(root, b =>
            {
                b.valuePropertyName = "count";
                // asInt writes edits back into the int field count, which raises no OnChanged, so
                // only the first frame moves the model value into the field.
                b.saveAs = SaveValueType.asInt;
            });
            PlayerLoop.Frame();
            Assert.Equal("5", field.text);

            field.text = "12";
            Assert.Equal(12, model.count);

            // Text that does not parse as an int is saved as 0, not left at the previous 12.
            field.text = "twelve";
            Assert.Equal(0, model.count);
        }

        [Fact]
        public void LibraryMakesObjectsByName()
        {
            var library = _container.Resolve<ILibrary>();

            var sprite = library.createObject<Sprite>("picEnergy");
            Assert.NotNull(sprite);
            Assert.Equal("picEnergy", sprite.name);

            var clip = library.createMovieClip(utils.Symbols.checkmark);
            Assert.NotNull(clip);
            // StartsWith lets the clip's name carry extra text after the symbol name.
            Assert.StartsWith("checkmark", clip.name);

            Assert.False(library.isPathAvailable("noSuchItem"));
            // An unknown name gives null rather than an exception, matching isPathAvailable
            // returning false.
            Assert.Null(library.createObject<Sprite>("noSuchItem"));
        }

        [Fact]
        public void LibraryHoldsEverySymbolsName()
        {
            var library = _container.Resolve<ILibrary>();
            // Every public static field of utils.Symbols is read as a string; passing the name as
            // the assert message shows which symbol is missing.
            foreach (var field in typeof(utils.Symbols).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var name = (string)field.GetValue(null);
                Assert.True(library.isPathAvailable(name), name);
                Assert.NotNull(library.createMovieClip(name));
            }
        }

        [Fact]
        public async Task LogManagerPostsCompressedLogToLoggingAddress()
        {
            // receive unzips the body with ZLibStream, so this test expects LogCodecZ to produce
            // zlib data.
            bindLogSystem(typeof(LogCodecZ));
            var port = freePort();
            var url = "http://127.0.0.1:" + port + "/mo/lo/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // GetContext blocks until a request arrives, so it runs on another task while this
                // thread pumps PlayerLoop frames to drive the send.
                var received = Task.Run(() => receive(listener));

                var logManager = _container.Resolve<LogManager>();
                logManager.setUserId("user-1");
                logManager.setLogsUrl(url);
                Debug.Log("cooking started");

                var process = logManager.sendLogs(SendLogController.SendLogType.FULL);
                // The asserts below also catch the case where this loop stops before the process
                // reports done.
                PlayerLoop.RunUntil(() => process.isDone, 100);

                Assert.True(process.isDone);
                Assert.Null(process.error);
                var request = await received;
                Assert.Equal("user-1", request.userId);
                Assert.Equal("FULL", request.logType);
                Assert.Contains("cooking started", request.body);
                // new Logger("logs") reads the same store as the fullLogsLogger binding, so an
                // empty result shows a successful FULL send clears the full log.
                Assert.Equal("", new LogSupport.Logger("logs").read());
            }
        }

        [Fact]
        public void SendLogsWithoutAddressEndsWithError()
        {
            bindLogSystem(typeof(LogCodecText));
            var logManager = _container.Resolve<LogManager>();

            // setLogsUrl is never called, so there is no address and one frame is expected to end
            // the process with an error.
            var process = logManager.sendLogs(SendLogController.SendLogType.RESOURSES);
            PlayerLoop.Frame();

            Assert.True(process.isDone);
            Assert.NotNull(process.error);
        }

        // helpers

        private void bindLogSystem(Type codecType)
        {
            // LogManager is built once from the prefab resource; the two Logger bindings are told
            // apart by id, and each resolve makes a new Logger over "logs" or "resLogs".
            _container.Bind<LogManager>().FromComponentInNewPrefabResource("logManager").AsSingle();
            _container.Bind<LogSupport.Logger>().WithId("fullLogsLogger").AsTransient().WithArguments("logs");
            _container.Bind<LogSupport.Logger>().WithId("resLogsLogger").AsTransient().WithArguments("resLogs");
            // The codec type comes from the caller, so the same bindings serve both the zlib and
            // the text codec tests.
            _container.Bind<LogCodec>().To(codecType).AsTransient();
            _container.Bind<SendLogController>().To<SendLogController>().AsSingle();
        }

        private static GameObject makeWindow(TestModel model)
        {
            var root = new GameObject("window");
            // Bindings below the root find the Window through WindowInfo; TestView hands back the
            // root as its GameObject.
            root.AddComponent<WindowInfo>().window = new Window(model, new TestView(root), new TestPresenter());
            return root;
        }

        private TComponent addBinding<TComponent, TBinding>(GameObject root, Action<TBinding> setup)
            where TComponent : Component
            where TBinding : MonoBehaviour
        {
            var obj = new GameObject("bound");
            obj.transform.SetParent(root.transform, false);
            var component = obj.AddComponent<TComponent>();
            var binding = obj.AddComponent<TBinding>();
            setup(binding);
            // The UI component, not the binding, is returned because the tests assert on its text.
            _container.Inject(binding);
            return component;
        }

        private static int freePort()
        {
            // Port 0 lets the OS pick a free loopback port; its number is read and the socket
            // closed so HttpListener can take the port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private static ReceivedLog receive(HttpListener listener)
        {
            // Handles exactly one request, reading the User-Id and Log-Type headers from it.
            var context = listener.GetContext();
            var result = new ReceivedLog
            {
                userId = context.Request.Headers["User-Id"],
                logType = context.Request.Headers["Log-Type"]
            };
            // The body is unzipped and read as UTF-8 before the 200 reply closes the request, so
            // the sender sees success only after its data was read.
            using (var zlib = new ZLibStream(context.Request.InputStream, CompressionMode.Decompress))
            using (var reader = new StreamReader(zlib, Encoding.UTF8))
            {
                result.body = reader.ReadToEnd();
            }
            context.Response.StatusCode = 200;
            context.Response.Close();
            return result;
        }

        private class ReceivedLog
        {
            public string userId;
            public string logType;
            public string body;
        }

        /// <summary>
        /// title and items raise OnChanged with property name, old and new value on every set;
        /// count is a plain field and raises nothing.
        /// </summary>
        public class TestModel : IWindowModel, IObservable
        {
            private string _title;
            private List<string> _items;

            public Action<string, object, object> OnChanged { get; set; }

            public int count;

            public string title
            {
                get { return _title; }
                set
                {
                    // The old value is kept before the assignment so the event can carry both
                    // values.
                    var old = _title;
                    _title = value;
                    OnChanged.safeCall("title", old, value);
                }
            }

            public List<string> items
            {
                get { return _items; }
                set
                {
                    var old = _items;
                    _items = value;
                    OnChanged.safeCall("items", old, value);
                }
            }

            public void init()
            {
            }

            public void destroy()
            {
            }
        }

        private class TestView : IWindowView
        {
            private readonly GameObject _gameObject;

            public TestView(GameObject gameObject)
            {
                _gameObject = gameObject;
            }

            public GameObject getGameObject()
            {
                return _gameObject;
            }

            public void init(IWindowPresenter presenter)
            {
            }
        }

        private class TestPresenter : IWindowPresenter
        {
            public void init(IWindowModel model, IWindowView view)
            {
            }

            public void destroy()
            {
            }
        }

        /// <summary>
        /// Keeps whatever init receives so the collection test can check which list element each
        /// item shows.
        /// </summary>
        public class TestItem : MonoBehaviour, ICollectionItem
        {
            public object data;

            public void init(object data, MonoBehaviour owner)
            {
                this.data = data;
            }
        }
    }
}
