/*
 * Reports every product as an active subscription and builds subscription dates from the current
 * UTC time.
 */
using System;
using utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Purchases
{
	class StubSubscriptionChecker : ISubscriptionChecker
	{
		readonly bool emulateNeSubscribe = false;

		public StubSubscriptionChecker()
		{
		}

		public bool isSubscriptionActive(string productID)
		{
			return true;
		}
		
		public LitJson.JsonData getSubscribtionData(string productID)
		{
			var subscriptionData = new LitJson.JsonData();
			
			// emulateNeSubscribe is false and readonly, so the else branch runs: "j" is the
			// StartOfWeek(Monday) date and "c" that date plus seven days, both as ticks.
			if(emulateNeSubscribe)
			{
				subscriptionData["c"] =  DateTime.UtcNow.AddDays(7).Ticks;
				subscriptionData["j"] =  DateTime.UtcNow.Ticks;
			}
			else
			{
				var dt = DateTime.UtcNow.StartOfWeek(DayOfWeek.Monday).AddDays(7);
				
				subscriptionData["c"] = dt.Ticks;
				subscriptionData["j"] = DateTime.UtcNow.StartOfWeek(DayOfWeek.Monday).Ticks;
			}
			
			return subscriptionData;
		}
	}
}
