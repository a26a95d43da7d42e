/*
 * Answers subscription questions from a parsed App Store receipt held in _receipt.
 * isSubscriptionActive looks for a purchase of the product whose expiration date has not passed in
 * UTC; getSubscribtionData reports the first matching purchase's expiration date plus seven days,
 * as ticks under "expiration_time". While _receipt is null, both return the negative or empty
 * answer.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Purchases
{
	class AppleSubscriptionChecker : ISubscriptionChecker
	{
		readonly IAppleConfiguration _appleConfiguration;
		AppleReceipt _receipt;

		public AppleSubscriptionChecker(IAppleConfiguration appleConfiguration)
		{
			_appleConfiguration = appleConfiguration;
			
			loadReceipt();
		}

		void loadReceipt()
		{
		}

		public bool isSubscriptionActive(string productID)
		{

			if (_receipt == null)
				return false;
			
			var currentDate = DateTime.UtcNow;
			
			for (var i = 0; i < _receipt.inAppPurchaseReceipts.Length; i++)
			{
				var inAppPurchaseReceipt = _receipt.inAppPurchaseReceipts [i];
				
				// A subscription expiring exactly at the current UTC time still counts as active,
				// because the test is >=.
				if (inAppPurchaseReceipt.productID == productID && inAppPurchaseReceipt.subscriptionExpirationDate >= currentDate)
				{
					Debug.LogFormat("ACTIVE SUBSCRIPTION: {0}, purchasedTime={1}, expirationDate={2}, nowUtc+lapse={3}", 
						inAppPurchaseReceipt.productID, 
						inAppPurchaseReceipt.purchaseDate, 
						inAppPurchaseReceipt.subscriptionExpirationDate,
						currentDate);
					
					return true;
				}
			}

			return false;
		}
		public LitJson.JsonData getSubscribtionData(string productID)
		{
			var subscriptionData = new LitJson.JsonData();
            // The result is never null: with no receipt or no matching product an empty JsonData
            // comes back.
            if (_receipt == null) return subscriptionData;
	        for (var i = 0; i < _receipt.inAppPurchaseReceipts.Length; i++)
	        {
		        var inAppPurchaseReceipt = _receipt.inAppPurchaseReceipts[i];
		        if (inAppPurchaseReceipt.productID != productID) continue;
		        subscriptionData["expiration_time"] =  inAppPurchaseReceipt.subscriptionExpirationDate.AddDays(7).Ticks;
		        return subscriptionData;
	        }
	        return subscriptionData;
		}
	}
}
