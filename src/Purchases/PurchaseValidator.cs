/*
 * Talks to the purchase validation server at the callback URL given to init. Both requests POST
 * form data with an action code in "t" and read the server's response.status field from the JSON
 * reply; PingValidationServer turns it into an error text, ValidatePurchaseOnServer into a
 * PurchaseValidationResult. init must run first, since it sets the URL and user id and subscribes
 * to game changes that keep the user id current.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.Net;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;

namespace Purchases
{
	public class PurchaseValidator : IPurchaseValidator
	{
		/// <summary>
		/// Action codes sent in the "t" field: ping, one-off purchase or subscription.
		/// </summary>
		const int PING_ACTION = 0;
		const int BUY_ACTION = 1;
		const int SUBSCRIBE_ACTION = 2;
		const int TEST_MODE = 3;

		protected const string PLATFORM_IOS = "ios";
		protected const string PLATFORM_ANDROID = "android";
		
		[Zenject.Inject] readonly IURLRequestExecutor _urlRequestExecutor;
		[Zenject.Inject] readonly ILog _log;
		[Zenject.Inject] readonly FlashVars _flashVars;
		
		readonly string _platformId;

		string _userId;
		string _callbackUrl;
		
		/// <summary>
		/// AndroidPurchaseValidator and IOSPurchaseValidator pass PLATFORM_ANDROID and PLATFORM_IOS
		/// here.
		/// </summary>
		public PurchaseValidator (string platformId)
		{
			_platformId = platformId;
		}
		
		public void init (string userId, string callbackUrl)
		{
			_userId = userId;
			_callbackUrl = callbackUrl;
			
			// After init, a "flashVarsUpdated" change replaces _userId with the USER_ID flash var,
			// so later requests send the refreshed id.
			app.Game.instance.OnChanged += OnChanged;
		}

		void OnChanged (string field, object o, object arg3)
		{
			switch (field)
			{
				case "flashVarsUpdated":
				{
					_userId = _flashVars.getVar(FlashVars.USER_ID, null).ToString();            
				}
					break;
			}
		}

		public void PingValidationServer (Action<string> resultHandler)
		{
			_log.logFormat("Ping PlatformID={0}", _platformId);

			URLRequest request = new URLRequest
			{
				url = _callbackUrl,
				method = HttpMethod.POST,
				data = new Dictionary<string, object>
				{
					{ "t", PING_ACTION },
				},
			};
			
			_urlRequestExecutor.excuteRequest(request,
				result =>
				{
					string res = result as string;
					
					LitJson.JsonData respObject = LitJson.JsonMapper.ToObject(res);
					respObject.SetJsonType(LitJson.JsonType.Object);
		
					// Status "1" is reported as an empty string, "0" as a message including the
					// server's text, and an empty status as an undefined response.
					var status = respObject["response"]["status"].ToString();
					if (!string.IsNullOrEmpty(status))
					{
						if (status == "1")
						{
							resultHandler.Invoke(string.Empty);
						}
						else if (status == "0")
						{
							resultHandler.Invoke(string.Format("ping failed. server returned status: {0}, message: {1}", status, respObject["response"]["message"]));
						}
					}
					else
					{
						resultHandler.Invoke("ping failed. error: undefined server response");
					}
				},
				error =>
				{
					resultHandler.Invoke(string.Format ("ping failed. communication error: {0}", error));
				}
			);
		}
		
		public void ValidatePurchaseOnServer (PurchaseReceipt receipt, Action<PurchaseValidationResult> resultHandler)
		{
			_log.log("----- TRY TO VALIDATE PURCHASE ON SERVER -----");
			_log.logFormat("PlatformID={0}", _platformId);
			_log.logFormat("Transaction={0}", receipt.TransactionID);
			_log.logFormat("Receipt={0}", receipt.ParsedPayload.Json);
			_log.logFormat("Signature={0}", receipt.ParsedPayload.Signature);
			_log.logFormat("UserId={0}", _userId);
			_log.logFormat("PurchaseState={0}", receipt.ParsedPayload.ParsedJson.purchaseState);
			
			// The last active level comes from local data; when it is absent, -1 is sent in "l".
			var lastActiveLevel = LocalDataManager.getDataByKey("p", "c");
            
            // Subscriptions are sent with action 2, other purchases with action 1.
            var actionType = receipt.isSubscription ? SUBSCRIBE_ACTION : BUY_ACTION;
            
            var requestHeaders = new Dictionary<string, string>();
            // The platform and app version also travel as headers, alongside the form fields.
            requestHeaders.Add("mobile-device", AppConstants.PLATFORM);
            requestHeaders.Add("mobile-device-version", UnityEngine.Application.version);
		
			URLRequest request = new URLRequest
			{
				url = _callbackUrl,
				method = HttpMethod.POST,
				data = new Dictionary<string, object>{},
                headers = requestHeaders
            };
		
			// Form fields: a is the install time from PlayerPrefs, t the action, d the receipt
			// JSON, p the platform, s the signature, w the user id, e the device identifier, v the
			// app version and l the level.
			request.data.addKeyValues(
				"a", System.Convert.ToInt32(PlayerPrefs.GetInt(AppConstants.INSTALL_TIME)).ToString(),
				"t", actionType,
				"d", receipt.ParsedPayload.Json,
				"p", _platformId,
				"s", receipt.ParsedPayload.Signature, 
				"w", _userId,
				"e", SystemInfo.deviceUniqueIdentifier,
				"v", Application.version,
                "l", lastActiveLevel ?? (object)(-1)
			);
            
			_urlRequestExecutor.excuteRequest(request,
				result =>
				{
					PurchaseValidationResult purchaseValidationResult;
					
					string responseStatus;
					// A reply that cannot be parsed does not throw out of the callback: the
					// exception is logged and its text becomes the status, which then falls to the
					// ERROR default below.
					try
					{
						string res = result as string;
					
						LitJson.JsonData respObject = LitJson.JsonMapper.ToObject(res);
						respObject.SetJsonType(LitJson.JsonType.Object);
		
						responseStatus = respObject["response"]["status"].ToString();
					}
					catch (Exception ex)
					{
						_log.logException(ex);
						responseStatus = "PARSING_EXCEPTION: " + ex;
					}

					if (!string.IsNullOrEmpty(responseStatus))
					{
						// Status "0" maps to FAILED, "1" to SUCCESS, "2" to CLOSED, and "3" or any
						// other text to ERROR with the status in the message.
						switch (responseStatus)
						{
							case "0":
								purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.FAILED);
								break;
							case "1":
								purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.SUCCESS);
								break;
							case "2":
								purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.CLOSED);
								break;
							case "3":
								purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.ERROR, "undefined server response: " + responseStatus);								
								break;
							default:
								purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.ERROR, "undefined server response: " + responseStatus);
								break;
						}
					}
					else
					{
						purchaseValidationResult = new PurchaseValidationResult(PurchaseValidationResult.ERROR, "undefined server response");
					}
					
					resultHandler.Invoke(purchaseValidationResult);
				},
				error =>
				{
					// Transport failures also become ERROR results, carrying the executor's error
					// text.
					resultHandler.Invoke(new PurchaseValidationResult(PurchaseValidationResult.ERROR, "communication error: " + error));
				}
			);
		}
	}
}
