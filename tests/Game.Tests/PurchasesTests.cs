/*
 * Drives the whole game through GameHost to check in-app purchases end to end. boot waits until
 * the purchases manager reports its products registered and a user exists, then hooks
 * onPurchaseSucceeded so each succeeded product id is recorded. paidBuy approves the store's next
 * purchase of one product, buys it, and runs frames until the host's server has received a /mo/vp
 * validation and the vlq folder under the test folder is empty. The validation reply set on the
 * server before buying ("1", "2" or left unset) decides whether the reward reaches the user. Each
 * test then checks money, payer, success and VIP state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Engine;
using Kitchen;
using LitJson;
using Models;
using Purchases;
using Server;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     Purchases in the started game: Game registers the payment.xml products with the store
    ///     stand-in (which answers unpaid unless a test approves), the receipt waits in the
    ///     validation queue until the server stand-in answers /mo/vp, and the reward parser credits
    ///     the user.
    /// </summary>
    public class PurchasesTests : TestBase
    {
        /// <summary>
        /// Product ids as payment.xml names them; MONEY is also the productId expected inside the
        /// receipt sent to /mo/vp.
        /// </summary>
        private const string MONEY = "kitchen.money40";
        private const string VIP = "kitchen.vip";

        private GameHost _host;
        private IPurchasesManager _manager;
        /// <summary>
        /// Filled by the onPurchaseSucceeded listener; tests compare the whole list, so both the
        /// order and the count of successes matter.
        /// </summary>
        private readonly List<string> _succeeded = new List<string>();

        public override void Dispose()
        {
            // _host is still null when a test fails inside boot before the host was created, hence
            // the null-conditional.
            _host?.Dispose();
            base.Dispose();
        }

        /// <summary>Starts the game until the user is there and the store has the payment.xml products.</summary>
        private IMUser boot()
        {
            // Set before the host starts, so the queue files that queueEmpty looks for under
            // _folder belong to this test.
            Application.temporaryCachePath = _folder;
            _host = new GameHost(_folder);
            _manager = _host.container.Resolve<IPurchasesManager>();
            bool registered = false;
            ((PurchasesManager)_manager).onInitManager += ok => registered |= ok;
            // runUntil returns false when the condition never comes true, which fails the test
            // here instead of letting it continue without a user.
            Assert.True(_host.runUntil(() => registered && app.Game.instance.user != null));
            // Records e.g. "kitchen.money40 sandbox" for a sandbox purchase and "kitchen.money40"
            // otherwise.
            _manager.onPurchaseSucceeded.AddListener((id, transaction, sandbox) => _succeeded.Add(id + (sandbox ? " sandbox" : "")));
            return app.Game.instance.user;
        }

        private string[] validations()
        {
            // Only requests whose form field t is not "0" count, and each contributes its raw d
            // field, the receipt JSON that AValidReceiptCreditsThePaymentRewardOnce parses for
            // productId.
            return _host.server.receivedAt("/mo/vp").Where(r => r.form["t"] != "0").Select(r => r.form["d"]).ToArray();
        }

        private bool queueEmpty()
        {
            string folder = Path.Combine(_folder, "vlq");
            // A queue folder that was never created counts as empty, just like one whose files
            // have all been removed.
            return !Directory.Exists(folder) || Directory.GetFiles(folder).Length == 0;
        }

        /// <summary>Buys with the store paying, and runs until the server answered and the queue is empty.</summary>
        private void paidBuy(string productId)
        {
            // Without this approval the buy goes through the unpaid path that
            // AnUnpaidBuyCreditsNothing exercises.
            StandInStore.approveNextPurchase(productId);
            _manager.Buy(productId);
            // Both conditions are needed: a validation that was sent while its receipt is still
            // queued means the answer has not been handled yet.
            Assert.True(_host.runUntil(() => validations().Length > 0 && queueEmpty()));
            // 90 more frames with a condition that never holds, giving the reward and success
            // callbacks time to run; the false result is ignored on purpose.
            _host.runUntil(() => false, 90);
        }

        [Fact]
        public void TheGameRegistersAndPricesThePaymentProducts()
        {
            boot();
            var payments = _host.container.Resolve<Xmls.PaymentsXmlWrapper>();
            var offer1010 = payments.getPaymentByPurchaseId("kitchen.offer1010");

            // GetOldProductPrice takes the payment record from PaymentsXmlWrapper rather than a
            // product id and returns the formatted price text.
            Assert.Equal("$0.01", _manager.GetOldProductPrice(offer1010));
            Assert.Equal(MONEY, _manager.GetProduct(MONEY).definition.id);
            // An id that is not among the registered products yields null rather than an
            // exception.
            Assert.Null(_manager.GetProduct("kitchen.unknown"));
        }

        [Fact]
        public void AnUnpaidBuyCreditsNothing()
        {
            IMUser user = boot();
            int money = user.money;
            // Nothing was approved, so the test waits for the result window, because no server
            // request is expected.
            _manager.Buy(MONEY);
            Assert.True(_host.runUntil(() => _host.container.Resolve<IUIManager>().findWindow(typeof(PurchaseResultWindow)) != null));
            // Extra frames, so a late credit or validation would still show up in the asserts
            // below.
            _host.runUntil(() => false, 90);

            Assert.Equal(money, user.money);
            Assert.Empty(validations());
            Assert.True(queueEmpty());
            Assert.False(user.isPayer);
        }

        [Fact]
        public void AValidReceiptCreditsThePaymentRewardOnce()
        {
            IMUser user = boot();
            // Every receipt validation is now answered with "1".
            // AClosedReceiptIsDroppedWithoutCredit uses "2", and AnInvalidReceiptCreditsNothing
            // sets no reply.
            _host.server.setValidationReply("1");
            int money = user.money;
            // The local server keeps its own money count. It is read before the buy to check that
            // it is credited too.
            int serverMoney = LocalServer.instance.user.getMoney();
            paidBuy(MONEY);

            // First throws if no /mo/vp request had t equal to "1".
            var sent = _host.server.receivedAt("/mo/vp").First(r => r.form["t"] == "1");
            Assert.Equal(MONEY, (string)JsonMapper.ToObject(sent.form["d"])["productId"]);
            // payment.xml: kitchen.money40 gives 40 money, times the buy-again offer (spOffer.xml),
            // credited once to the player and the local server.
            int reward = 40 * (int)user.offerBuyAgain["c"];
            // If c is 2, the reward is 80, so money must rise by exactly 80; a double credit would
            // show as 160.
            Assert.Equal(money + reward, user.money);
            Assert.Equal(serverMoney + reward, LocalServer.instance.user.getMoney());
            // A paid purchase marks the user as payer. AnUnpaidBuyCreditsNothing checks that the
            // flag stays false without one.
            Assert.True(user.isPayer);
            Assert.Equal(new[] { MONEY }, _succeeded);
        }

        [Fact]
        public void APaidBeginnersKitCreditsItsHourOfUnlimitedEnergy()
        {
            IMUser user = boot();
            _host.server.setValidationReply("1");
            // kitchen.offer1008 is the beginner's kit named in the test.
            paidBuy("kitchen.offer1008");

            Assert.Equal(new[] { "kitchen.offer1008" }, _succeeded);
            // 3600 seconds, the kit's hour of unlimited energy, on the client's user.
            Assert.Equal(3600, user.unlimitedEnergyTime);
            // The local server stores an end time instead, which must lie after its current unix
            // time.
            Assert.True(LocalServer.instance.user.getInfinityEnegryTime() > LocalServer.instance.unixTime);
        }

        [Fact]
        public void AnInvalidReceiptCreditsNothing()
        {
            IMUser user = boot();
            int money = user.money;
            // With no reply set, the validation does not confirm the receipt. paidBuy still waits
            // until it is sent and the queue empties.
            paidBuy(MONEY);

            Assert.Equal(money, user.money);
            // Single: the rejected receipt is validated once and is not retried from the queue.
            Assert.Single(validations());
            Assert.Empty(_succeeded);
            // The result window is how the player learns of the failed purchase.
            Assert.NotNull(_host.container.Resolve<IUIManager>().findWindow(typeof(PurchaseResultWindow)));
        }

        [Fact]
        public void AClosedReceiptIsDroppedWithoutCredit()
        {
            IMUser user = boot();
            _host.server.setValidationReply("2");
            int money = user.money;
            paidBuy(MONEY);
            // Frames beyond what paidBuy already ran, so a resend of the dropped receipt would be
            // counted below.
            _host.runUntil(() => false, 90);

            Assert.Single(validations());
            Assert.Equal(money, user.money);
        }

        [Fact]
        public void ATesterDevicesPurchaseIsSandbox()
        {
            boot();
            _host.server.setValidationReply("1");
            // The device's own identifier is the second entry, so a match anywhere in the list
            // makes the purchase sandbox.
            _manager.setTesterAccounts(new[] { "someone-else", SystemInfo.deviceUniqueIdentifier });
            paidBuy(MONEY);

            Assert.Equal(new[] { MONEY + " sandbox" }, _succeeded);
        }

        [Fact]
        public void AVipPurchaseMakesVipActiveUntilItsEndDate()
        {
            IMUser user = boot();
            _host.server.setValidationReply("1");
            paidBuy(VIP);

            Assert.True(user.isVipActiveNow);
            Assert.True(LocalServer.instance.user.vipIsActive());
            Assert.Equal(20, (int)user.vipStatusInfo["e"]);
            // Moving c to one second before now turns isVipActiveNow false, so the property
            // compares c with the current time whenever it is read.
            user.vipStatusInfo["c"] = new Engine.Time.Time().unixTimeStamp() - 1;
            Assert.False(user.isVipActiveNow);
        }
    }
}
