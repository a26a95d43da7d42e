/*
 * Answers subscription questions through Unity IAP's store controller. A product counts as active
 * when the store holds a receipt for it; subscription dates come from validating that receipt
 * locally and reading the first validated purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Purchases
{
	class GoogleSubscriptionChecker : ISubscriptionChecker
	{
		readonly IStoreController _storeController;

		public GoogleSubscriptionChecker (IStoreController storeController)
		{
			_storeController = storeController;
		}

		public bool isSubscriptionActive (string productID)
		{
			Product subscriptionProduct = _storeController.products.WithID(productID);
			if(subscriptionProduct != null)
			{
				Debug.LogFormat("subscriptionProduct: productID={0}, hasReceipt={1}", productID, subscriptionProduct.hasReceipt);
				return subscriptionProduct.hasReceipt;
			}
			
			Debug.LogErrorFormat("subscriptionProductNotFound: productID={0}", productID);
			return false;
		}
		
		public LitJson.JsonData getSubscribtionData(string productID)
		{
			var subscriptionData = new LitJson.JsonData();

			// The validator checks receipts against the Google Play and Apple tangle data and the
			// app's bundle identifier.
			var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityEngine.Application.identifier);
			Product product = _storeController.products.WithID(productID);
			try
			{
				// On Google Play, result has a single product ID.
				// On Apple stores, receipts contain multiple products.
				IPurchaseReceipt [] result = validator.Validate(product.receipt);
				foreach (IPurchaseReceipt receipt in result)
				{
					// Both values are ticks: "c" is the purchase date plus seven days and "j" the
					// purchase date itself.
					subscriptionData["c"] =  receipt.purchaseDate.AddDays(7).Ticks;
					subscriptionData["j"] =  receipt.purchaseDate.Ticks;

					return subscriptionData;
				}
			}
			catch (IAPSecurityException) 
			{
				// A receipt that fails validation leaves the returned JsonData empty.
				UnityEngine.Debug.Log("Invalid receipt, not unlocking content");
			}	
			return subscriptionData;
		}
	}
}
