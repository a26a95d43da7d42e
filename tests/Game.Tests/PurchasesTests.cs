using System.Collections.Generic;
using System.IO;
using System.Xml;
using Customization.restaurant;
using Engine;
using Engine.Cache;
using Engine.FileSystem;
using Engine.Guid;
using Engine.Time;
using LitJson;
using Payments;
using Purchases;
using Purchases.Validators;
using Server;
using UnityEngine;
using UnityEngine.Purchasing;
using Xmls;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The purchases manager from its prefab (payments/aip) with the queue, processor and sandbox
    ///     detector ProjectInstaller binds, on the store stand-in, which answers unpaid. The validator
    ///     bound for the server (AndroidPurchaseValidator) waits for the cycle, so the program's
    ///     StubPurchaseValidator stands in its place here.
    /// </summary>
    public class PurchasesTests : TestBase
    {
        private const int MAX_FRAMES = 600;
        private const string MONEY = "kitchen.money40";

        private readonly DiContainer _container = new DiContainer();
        private readonly PaymentsXmlWrapper _payments;
        private readonly IPurchasesManager _manager;
        private readonly List<string> _succeeded = new List<string>();
        private readonly List<string> _failed = new List<string>();
        private readonly string _queueFolder;

        public PurchasesTests()
        {
            Application.temporaryCachePath = _folder;
            _queueFolder = Path.Combine(_folder, "vlq");
            _container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(new GameObject("project")).AsSingle();
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            _container.Bind<IFileSystem>().To<StdFileSystem>().AsSingle();
            _container.Bind<IResourceManager>().FromInstance(new ResourceManager("config/resourceManager.json", "", new ResourceLoader(), null, new Log()));
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<IAdvertisingIdentifierProvider>().To<AdvertisingIdentifierProvider>().AsSingle();
            _container.Bind<PaymentsXmlWrapper>().AsSingle();
            _container.Bind<IPurchasesManager>().FromComponentInNewPrefabResource("payments/aip").AsSingle();
            _container.Bind<IValidationQueue>().To<ValidationQueue>().AsSingle().WithArguments(string.Empty);
            _container.Bind<IValidationQueueProcessor>().To<ValidationQueueProcessor>().AsSingle();
            _container.Bind<IPurchaseValidator>().To<StubPurchaseValidator>().AsSingle();
            _container.Bind<SandboxDetector>().To<SandboxDetectorIDFABased>().AsSingle();

            _payments = _container.Resolve<PaymentsXmlWrapper>();
            _payments.load();
            _manager = _container.Resolve<IPurchasesManager>();
            _manager.onPurchaseSucceeded.AddListener((id, transaction, sandbox) => _succeeded.Add(id + (sandbox ? " sandbox" : "")));
            _manager.onPurchaseFailed.AddListener((id, reason) => _failed.Add(id + " " + reason));
        }

        /// <summary>
        /// As Game.initProducts registers payment.xml: purchase_id and old_purchase_id of each payment.
        /// </summary>
        private void initProducts()
        {
            var products = new List<ProductID>();
            foreach (XmlNode payment in _payments.getPayments())
            {
                foreach (var attribute in new[] { "purchase_id", "old_purchase_id" })
                {
                    string id = utils.XmlDataAdapter.attrAsString(payment, attribute);
                    if (id.Length > 0)
                    {
                        products.Add(new ProductID { playMarketID = id, appStoreID = id, unityID = id, type = ProductType.Consumable });
                    }
                }
            }
            _manager.init("1001", products.ToArray(), "http://127.0.0.1:1/mo/vp");
        }

        private string[] queued()
        {
            return Directory.Exists(_queueFolder) ? Directory.GetFiles(_queueFolder) : new string[0];
        }

        [Fact]
        public void TheStoreListsAndPricesThePaymentProductsOnce()
        {
            XmlNode offer1010 = _payments.getPaymentByPurchaseId("kitchen.offer1010");
            Assert.Equal("USD 1.99", _manager.GetProductPrice(offer1010));

            int inits = 0;
            ((PurchasesManager)_manager).onInitManager += ok => inits += ok ? 1 : 0;
            initProducts();
            Product money = _manager.GetProduct(MONEY);
            initProducts();

            Assert.Equal(1, inits);
            Assert.Same(money, _manager.GetProduct(MONEY));
            Assert.Equal("$0.01", _manager.GetOldProductPrice(offer1010));
            Assert.Null(_manager.GetProduct("kitchen.unknown"));
        }

        [Fact]
        public void ABuyTheStoreDeclinesEndsUnpaid()
        {
            initProducts();
            _manager.Buy(MONEY);
            PlayerLoop.RunUntil(() => _failed.Count > 0, MAX_FRAMES);
            PlayerLoop.Frames(60);

            Assert.Equal(new[] { MONEY + " PaymentDeclined" }, _failed);
            Assert.Empty(_succeeded);
            Assert.Empty(queued());
        }

        [Fact]
        public void APaidPurchaseIsQueuedValidatedAndReportedOnce()
        {
            initProducts();
            StandInStore.approveNextPurchase(MONEY);
            _manager.Buy(MONEY);

            Assert.True(PlayerLoop.RunUntil(() => queued().Length == 1, MAX_FRAMES));
            JsonData receipt = JsonMapper.ToObject(File.ReadAllText(queued()[0]));
            Assert.Equal(MONEY, (string)receipt["ParsedPayload"]["ParsedJson"]["productId"]);

            Assert.True(PlayerLoop.RunUntil(() => _succeeded.Count > 0, MAX_FRAMES));
            PlayerLoop.Frames(120);
            Assert.Equal(new[] { MONEY }, _succeeded);
            Assert.Empty(queued());
            Assert.Empty(_failed);
        }

        [Fact]
        public void ATesterDevicesPurchaseIsSandbox()
        {
            initProducts();
            _manager.setTesterAccounts(new[] { "someone-else", SystemInfo.deviceUniqueIdentifier });
            StandInStore.approveNextPurchase(MONEY);
            _manager.Buy(MONEY);

            Assert.True(PlayerLoop.RunUntil(() => _succeeded.Count > 0, MAX_FRAMES));
            Assert.Equal(new[] { MONEY + " sandbox" }, _succeeded);
        }

        [Fact]
        public void TheVipStatusFollowsItsEndDate()
        {
            _container.Bind<IXmlsAdapter>().To<XmlsAdapter>().AsSingle();
            _container.Bind<GameXmlWrapper>().AsSingle();
            _container.Bind<OffersXmlWrapper>().AsSingle();
            _container.Bind<TournamentXmlWrapper>().AsSingle();
            _container.Bind<ILocalServer>().To<LocalServer>().AsSingle();
            _container.Resolve<GameXmlWrapper>().load();
            _container.Resolve<ILocalServer>().init(_container);
            try
            {
                // The period a VIP purchase is given, as PurchaseResponsesManager stores it (unix "c").
                JsonData period = ((PurchasesManager)_manager).createChecker().getSubscribtionData("kitchen.vip");
                var time = _container.Resolve<ITime>();
                int end = time.unixTimeStamp(new System.DateTime((long)period["c"]));
                var vip = new JsonData();
                vip["c"] = end;
                LocalServer.instance.user.setVip(vip);
                Assert.True(LocalServer.instance.user.vipIsActive());

                vip["c"] = time.unixTimeStamp() - 1;
                LocalServer.instance.user.setVip(vip);
                Assert.False(LocalServer.instance.user.vipIsActive());
            }
            finally
            {
                LocalServer.instance = null;
            }
        }
    }
}
