/*
 * Answers without any network call: after a random delay of 0.1 to 0.5 seconds on a coroutine,
 * ping reports null and every validation reports SUCCESS. The delay keeps results asynchronous, so
 * callers get the callback only after the call has returned.
 */
using System;
using System.Collections;
using Engine;
using Purchases;
using UnityEngine;

namespace Purchases
{
	public class StubPurchaseValidator : IPurchaseValidator
	{
		readonly ICoroutineHost _coroutineHost;

		string _userId;
		string _callbackUrl;
		
		public StubPurchaseValidator (ICoroutineHost coroutineHost)
		{
			_coroutineHost = coroutineHost;
		}
		
		public void init (string userId, string callbackUrl)
		{
			_userId = userId;
			_callbackUrl = callbackUrl;
		}
		
		public void PingValidationServer (Action<string> resultHandler)
		{
			_coroutineHost.StartCoroutine(callHandlerWithDelay(() =>
			{
				resultHandler.Invoke(null);
			}));
		}
		public void ValidatePurchaseOnServer(PurchaseReceipt receipt, Action<PurchaseValidationResult> resultHandler)
		{
			_coroutineHost.StartCoroutine(callHandlerWithDelay(() =>
			{
				resultHandler.Invoke(new PurchaseValidationResult(PurchaseValidationResult.SUCCESS));
			}));
		}
		
		/// <summary>
		/// A null action is skipped once the wait is over.
		/// </summary>
		IEnumerator callHandlerWithDelay(Action resultHandler)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));

			if(resultHandler != null)
				resultHandler.Invoke();
		}
	}
}
