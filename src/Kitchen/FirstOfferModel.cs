/*
 * Model for the first-offer window. setData publishes the offer list to observers through
 * OnChanged under "firstOfferData", and buy hands a purchase id to the purchases manager and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using Engine;
using LitJson;
using Purchases;

namespace Kitchen
{
    public class FirstOfferModel : IFirstOfferModel, IWindowModel, IObservable
    {
        private readonly IUIManager _uiManager;
        private readonly IPurchasesManager _purchasesManager;

        public FirstOfferModel(IUIManager uiManager, IPurchasesManager purchasesManager)
        {
            _uiManager = uiManager;
            _purchasesManager = purchasesManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void init()
        {
            
        }

        /// <summary>
        /// The window closes in the same call, right after the id is passed to the purchases
        /// manager.
        /// </summary>
        public void buy(string purchaseId)
        {
            _purchasesManager.Buy(purchaseId);
            close();
        }

        public void close()
        {
           _uiManager.closeWindow(this);
        }

        public void setData(object data)
        {
            // A value that is not a List<JsonData> becomes null and is still published.
            List<JsonData> jsonDatas = data as List<JsonData>;
            WindowModelHelper.safeCall(OnChanged, "firstOfferData", null, jsonDatas);
        }

        public void destroy()
        {
           
        }
    }
}
