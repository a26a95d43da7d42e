/*
 * Model for the after-lose offer window. buy starts a purchase through the purchases manager by
 * purchase id. close ends the window with the string result "cancel" or "ok".
 */
using System;
using Engine;
using Engine.Localization;
using LitJson;
using Purchases;
using Xmls;
using utils;

namespace Kitchen
{
    public class OfferAfterLoseModel : IOfferAfterLoseModel
	{
		readonly Engine.IUIManager _uiManager;
        readonly IPurchasesManager _purchasesManager;

        public OfferAfterLoseModel(Engine.IUIManager uiManager, ILocalization localization, IPurchasesManager purchasesManager)
        {
            _uiManager = uiManager;
            _purchasesManager = purchasesManager;
        }

        public string error { get; private set; }

		public Action<string, object, object> OnChanged { get; set; }

		public void init()
		{
		}

		public void destroy()
		{
		}

		public void buy(string purchaseId)
		{
			_purchasesManager.Buy(purchaseId);
        }

		public void close(bool isCanceled)
		{
			// true means the player declined and gives "cancel"; false gives "ok".
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
        }
    }
}
