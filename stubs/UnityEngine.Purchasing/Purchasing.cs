// Stand-in for Unity IAP (UnityEngine.Purchasing): the store the game registers its products with and
// buys them from. There is no store behind it: the products are the ids it is given, priced as Unity's
// own fake store prices them in the editor, and a purchase answers unpaid (PaymentDeclined) unless a
// test's own call, StandInStore.approveNextPurchase(id), makes the next purchase of that product pay.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IAppleConfiguration : IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>Store-specific ids of a product: store name → id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _ids[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The storeIDs argument is ignored and each product is known only by its own id,
            // unlike Unity IAP, which records the store-specific ids and uses the one for the
            // current store.
            products.Add(new ProductDefinition(id, type));
        }

        /// <summary>The stand-in has no store-specific configuration: default (null).</summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            return default(T);
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: initialized with the products added, or failed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly ProductType type;

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();

        internal void add(Product product)
        {
            _products[product.definition.id] = product;
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && _products.TryGetValue(id, out product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    /// <summary>
    ///     The stand-in store: lists the products it was given and declines every payment, except the
    ///     next purchase of a product a test approved. A paid purchase gets a Google Play receipt in
    ///     Unity's form {"Store","TransactionID","Payload":{"json","signature"}}, signed by no key.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        private static readonly List<string> _approved = new List<string>();
        private static readonly Dictionary<string, Security.GooglePlayReceipt> _issued = new Dictionary<string, Security.GooglePlayReceipt>();
        private static int _lastOrder;

        private readonly IStoreListener _listener;

        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection();
            foreach (var definition in definitions)
            {
                products.add(new Product
                {
                    definition = definition,
                    availableToPurchase = true,
                    metadata = new ProductMetadata { localizedPriceString = "$0.01", localizedPrice = 0.01m, isoCurrencyCode = "USD" }
                });
            }
        }

        /// <summary>Test-only: the next purchase of productId is paid.</summary>
        public static void approveNextPurchase(string productId)
        {
            lock (_approved)
            {
                _approved.Add(productId);
            }
        }

        /// <summary>The receipt this store issued, or null.</summary>
        internal static Security.GooglePlayReceipt issued(string unityReceipt)
        {
            lock (_approved)
            {
                Security.GooglePlayReceipt receipt;
                return unityReceipt != null && _issued.TryGetValue(unityReceipt, out receipt) ? receipt : null;
            }
        }

        public void InitiatePurchase(Product product)
        {
            bool paid;
            lock (_approved)
            {
                paid = _approved.Remove(product.definition.id);
            }
            if (!paid)
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = newReceipt(product.definition.id);
            // The returned result is ignored, so a Pending answer is never redelivered and there
            // is no ConfirmPendingPurchase. Unity IAP, by contrast, keeps a pending purchase open
            // until it is confirmed and offers it to ProcessPurchase again on a later start.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private static string newReceipt(string productId)
        {
            var bought = new Security.GooglePlayReceipt
            {
                productID = productId,
                transactionID = "GPA.standin-" + System.Threading.Interlocked.Increment(ref _lastOrder),
                purchaseDate = DateTime.UtcNow
            };
            var json = new JsonData();
            json["orderId"] = bought.transactionID;
            json["packageName"] = Application.identifier;
            json["productId"] = productId;
            json["purchaseTime"] = new DateTimeOffset(bought.purchaseDate).ToUnixTimeMilliseconds();
            json["purchaseState"] = 0;
            json["purchaseToken"] = Guid.NewGuid().ToString("N");
            var payload = new JsonData();
            payload["json"] = json.ToJson();
            payload["signature"] = string.Empty;
            var receipt = new JsonData();
            receipt["Store"] = GooglePlay.Name;
            receipt["TransactionID"] = bought.transactionID;
            receipt["Payload"] = payload.ToJson();
            string text = receipt.ToJson();
            lock (_approved)
            {
                _issued[text] = bought;
            }
            return text;
        }
    }
}
