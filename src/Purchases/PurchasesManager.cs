using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using System;
using System.Xml;
using Purchases;
using UnityEngine.Serialization;
using Zenject;
using Purchases.Validators;
using utils;

namespace Purchases
{
    [Serializable]
    public class PurchaseProcessingSuccessEvent : UnityEvent<string, string, bool> { }

    [Serializable]
    public class PurchaseProcessingFailEvent : UnityEvent<string, string> { }

    public class PurchasesManager : MonoBehaviour, IStoreListener, IPurchasesManager
    {
        public Action<bool> onInitManager;
        
        private ConfigurationBuilder _builder;
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;
        private IAppleConfiguration _appleConfiguration;
        private IGooglePlayConfiguration _googleConfiguration;

        [Inject]
        private Validators.IValidationQueue _validationQueue;
        [Inject]
        private IPurchaseValidator _purchaseValidator;
        [Inject]
        private Validators.IValidationQueueProcessor _validationQueueProcessor;
        [Inject]
        private SandboxDetector _sandboxDetector;

        private List<ProductID> _productsIDs = new List<ProductID>();
        private List<string> _activeSubscriptions = new List<string>();

        [FormerlySerializedAs("onPurchaseSucceeded")]
        [SerializeField]
        private PurchaseProcessingSuccessEvent _onPurchaseSucceeded = new PurchaseProcessingSuccessEvent();
        [FormerlySerializedAs("onPurchaseFailed")]
        [SerializeField]
        private PurchaseProcessingFailEvent _onPurchaseFailed = new PurchaseProcessingFailEvent();


        public PurchaseProcessingSuccessEvent onPurchaseSucceeded
        {
            get { return _onPurchaseSucceeded; }
            set { _onPurchaseSucceeded = value; }
        }

        public PurchaseProcessingFailEvent onPurchaseFailed
        {
            get { return _onPurchaseFailed; }
            set { _onPurchaseFailed = value; }
        }

        public bool IsInit
        {
            get { return _storeController != null && _storeExtensionProvider != null; }
        }

        public void init(string userId, ProductID[] productsIDs, string validatorUrl)
        {
            _validationQueue.init();
            _purchaseValidator.init(userId, validatorUrl);
            _validationQueueProcessor.setCallbacks(ProductBought, TransactionFailed);
            Debug.Log("productsIDs :: " + productsIDs.Length);
            if (isProductsDifferentFromCurrent(productsIDs))
            {
                _productsIDs.Clear();
                for (int i = 0; i < productsIDs.Length; i++)
                {
                    if (!string.IsNullOrEmpty(productsIDs[i].getStoreId()))
                    {
                        _productsIDs.Add(productsIDs[i]);
                    }
                }

                _activeSubscriptions.Clear();
                _storeController = null;
                _storeExtensionProvider = null;
                Init();
            }
        }

        public void setTesterAccounts(string[] testerAccounts)
        {
            _sandboxDetector.setTesterAccount(testerAccounts);
        }

        private string getStore()
        {
			return GooglePlay.Name;
        }

        private void Init()
        {
            if (!IsInit)
            {
                _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                for (int i = 0; i < _productsIDs.Count; ++i)
                {
                    ProductID prID = _productsIDs[i];
                    string storeID = prID.getStoreId();
                    _builder.AddProduct(storeID, prID.type, new IDs()
                        {
                            { storeID, getStore() }
                        }
                    );
                }

                UnityPurchasing.Initialize(this, _builder);
            }
        }

        /// <summary>
        /// Method to return a <see cref="Product"/> based upon productID
        /// </summary>
        public Product GetProduct(string productID)
        {
            if (IsInit)
                return _storeController.products.WithID(productID);
            Debug.LogErrorFormat("Purchasing product was not found for id {0}", productID);
            return null;
        }

        public string GetProductPrice(XmlNode model, string defaultPrice = "")
        {
            string productID = XmlDataAdapter.attrAsString(model, "purchase_id");
            return GetPriceByProductID(productID, model, defaultPrice);
        }

        public string GetOldProductPrice(XmlNode model, string defaultPrice = "")
        {
            string productID = XmlDataAdapter.attrAsString(model, "old_purchase_id");
            return GetPriceByProductID(productID, model, defaultPrice);
        }

        private string GetPriceByProductID(string productID, XmlNode model, string defaultPrice = "")
        {
            var product = IsInit ? _storeController.products.WithID(productID) : null;

            if (product != null)
            {
                string priceString = product.metadata.localizedPriceString;

                Debug.Log(product.metadata.localizedPrice.ToString() + " < product : " + productID + " | price : "  + product.metadata.isoCurrencyCode);
                return priceString;
            }

            if (!string.IsNullOrEmpty(defaultPrice))
            {
                Debug.Log("product " + productID + " | default price : USD " + defaultPrice);
                return "USD " + defaultPrice;
            }

            Debug.Log("product " + productID + " | xml price : USD " + XmlDataAdapter.attrAsString(model, "price"));
            return "USD " + XmlDataAdapter.attrAsString(model, "price");
        }

        public bool isSubscriptionActive(string productID)
        {
            return _activeSubscriptions.Contains(productID);
        }

        public void Buy(string productID)
        {
            OnlineChecker.checkOnline(() =>
            {
                if (IsInit)
                {
                    PingValidationServer((error) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            TransactionFailed(productID, "PING: " + error);
                            return;
                        }
                        var product = _storeController.products.WithID(productID);
                        if (product == null)
                        {
                            TransactionFailed(productID, "product not found");
                            return;
                        }
                        if (!product.availableToPurchase)
                        {
                            TransactionFailed(productID, "not available for purchase");
                            return;
                        }
                        _storeController.InitiatePurchase(product);
                    });
                }
                else
                {
                    TransactionFailed(productID, "not initialized");
                }
            }, true);
        }

        private void PingValidationServer(Action<string> onDoneHandler)
        {
            _purchaseValidator.PingValidationServer(onDoneHandler);
        }

        private void ProductBought(string productId, string transactionID, bool isSandbox)
        {
            Debug.LogFormat("PRODUCT_BOUGHT: productId={0}, transactionID={1}", productId, transactionID);

            onPurchaseSucceeded.Invoke(productId, transactionID, isSandbox);
        }

        public void TransactionFailed(string productId, string descr)
        {
            Debug.LogFormat("TRANSACTION_FAILED: productId={0}, descr={1}", productId, descr);

            onPurchaseFailed.Invoke(productId, descr);
        }

        private bool isProductsDifferentFromCurrent(ProductID[] productsIDs)
        {
            if (productsIDs == null)
            {
                return false;
            }
            if (_productsIDs == null)
            {
                return true;
            }

            int listSize = _productsIDs.Count;
            int arraySize = productsIDs.Length;
            if (listSize != arraySize)
            {
                return true;
            }

            for (int i = 0; i < arraySize; ++i)
            {
                ProductID newPr = productsIDs[i];
                bool isFind = _productsIDs.Find(x => x.Equals(newPr)) != null;
                if (!isFind)
                {
                    return true;
                }
            }

            return false;
        }

        #region < IStoreListener >

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
			Debug.Log("Purchasing manager is inited");
            if (onInitManager != null)
            {
                onInitManager(true);
            }
            _storeController = controller;
            _storeExtensionProvider = extensions;
            _appleConfiguration = _builder.Configure<IAppleConfiguration>();
            _validationQueueProcessor.start();
            validateActiveSubscriptions();

        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
			if (onInitManager != null)
			{
				onInitManager(false);
			}
            Debug.LogErrorFormat("PurchasesManager.OnInitializeFailed error={0}", error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            Debug.LogFormat("PurchasesManager.ProcessPurchase. ProductID={0}, Type={1}, AvailableToPurchase={2}", product.definition.id, product.definition.type, product.availableToPurchase);
            ValidationStart(product);
            Debug.LogFormat("PurchasesManager.ProcessPurchase return {0} successfully for {1}", PurchaseProcessingResult.Complete, product.definition.id);
            return PurchaseProcessingResult.Complete;
        }


        /// Наш метод валидации получения товара


        public void ValidationStart(Product p)
        {
            try
            {
                var purchaseReceipt = PurchaseReceipt.Parse(p.receipt, p.definition.id, p.definition.type == ProductType.Subscription);
                if (purchaseReceipt != null)
                {
                    var json = externalLib.Json.ToJson(purchaseReceipt, false, false);
                    _validationQueue.addElement(json);
                    _validationQueueProcessor.start();
                }
                else
                {
                    TransactionFailed(p.definition.id, string.Format("Error while parsing receipt for product {0}", p.definition.id));
                }

                Debug.LogFormat("PurchasesManager.ProcessPurchase return {0} successfully for {1}", PurchaseProcessingResult.Pending, p.definition.id);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("PurchasesManager.ProcessPurchase exception was caught. Msg={0}, StackTrace={1}", e.Message, e.StackTrace);
                TransactionFailed(p.definition.id, string.Format("Exception while parsing receipt for product {0}", p.definition.id));
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.LogErrorFormat("PurchasesManager.OnPurchaseFailed product ID={0}, Reason={1}", i.definition.id, p);
            TransactionFailed(i.definition.id, p.ToString());
        }

        private void checkExistantSubscriptions()
        {
            _activeSubscriptions.Clear();
            var checker = createChecker();
            for (int i = 0; i < _productsIDs.Count; ++i)
            {
                ProductID pr = _productsIDs[i];
                if (pr.type != ProductType.Subscription)
                    continue;
                string storeID = pr.getStoreId();
                if (checker.isSubscriptionActive(storeID) && !_activeSubscriptions.Contains(storeID))
                    _activeSubscriptions.Add(storeID);
            }
            for (int i = 0; i < _activeSubscriptions.Count; ++i)
            {
                Debug.LogFormat("activeSubscription: i={0}, id={1}", i, _activeSubscriptions[i]);
            }
        }

        private void validateActiveSubscriptions()
        {
            foreach (string productID in _activeSubscriptions)
            {
                var product = _storeController.products.WithID(productID);
                if (product.hasReceipt)
                {
                    ValidationStart(product);
                }
                else
                {
                    onPurchaseFailed.Invoke(productID, "Subscribtion expired");
                }
            }
        }

        public ISubscriptionChecker createChecker()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            Debug.Log("createChecker > UNITY_ANDROID && !UNITY_EDITOR");
            return new GoogleSubscriptionChecker(_storeController);
#else
            return new StubSubscriptionChecker();
#endif
        }

        public void activateSubscription(string productID)
        {
            ProductID pr = _productsIDs.Find(x => x.getStoreId() == productID);
            if (pr != null)
            {
                if (pr.type == ProductType.Subscription)
                {
                    if (!_activeSubscriptions.Contains(productID))
                    {
                        _activeSubscriptions.Add(productID);
                    }
                    else
                    {
                        Debug.LogFormat("Subscription is already active: {0}", productID);
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("Product not found: {0}", productID);
            }
        }
        #endregion
    }

}
