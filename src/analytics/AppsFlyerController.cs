/*
 * Sends purchase, level and data-access request events to AppsFlyer. Start registers the component
 * as the static instance and initializes the SDK. Purchase and level methods call
 * AppsFlyer.trackRichEvent directly, and one-off events are guarded by PlayerPrefs flags so each
 * fires once per install. sendAgreeRequest runs a coroutine on the instance that fetches the
 * advertising identifier, posts a JSON request and sets its flag only after a successful response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using externalLib;
using UnityEngine;

namespace analytics
{
	public class AppsFlyerController : MonoBehaviour
	{
		const string APPSFLAYER_API_TOKEN = "YOUR_APPSFLYER_API_TOKEN";

		/// <summary>
		/// Set in Start and cleared in OnDestroy. sendAgreeRequest dereferences it, so calling that
		/// before Start or after destruction throws a NullReferenceException.
		/// </summary>
		private static AppsFlyerController _instance = null;

		const string SINGLE_EVENT_KEY_firstPayment = "SINGLE_EVENT_KEY_firstPayment";
		const string SINGLE_EVENT_KEY_thirdLevelCompleted = "SINGLE_EVENT_KEY_thirdLevelCompleted";
		const string SINGLE_EVENT_KEY_agreeRequestSent = "SINGLE_EVENT_KEY_agreeRequestSent";
		const string ID_KEY_subjectRequestId = "ID_KEY_subjectRequestId";
		
		// Use this for initialization
		void Start()
		{
			_instance = this;

			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID("com.ixtatia.restaurant");
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
		}

		public void OnDestroy()
		{
			_instance = null;
		}


		public static void inAppPurchase(string productId, string currency, double revenue, int quantity)
		{
			Dictionary<string, string> eventValue = new Dictionary<string, string>();
			eventValue.Add("af_currency", currency);
			// ToString uses the current culture, so a comma decimal such as 4,99 is rewritten to
			// 4.99.
			eventValue.Add("af_revenue", revenue.ToString().Replace(',','.'));
			eventValue.Add("af_quantity", quantity.ToString());
			AppsFlyer.trackRichEvent("af_purchase", eventValue);
			// firstPayment
			if (!PlayerPrefs.HasKey(SINGLE_EVENT_KEY_firstPayment))
			{
				// Only the presence of the key is checked, so first_payment is sent for the first
				// purchase alone and productId is reported only then.
				PlayerPrefs.SetInt(SINGLE_EVENT_KEY_firstPayment, 1);
				Dictionary<string, string> eventValue2 = new Dictionary<string, string>();
				eventValue2.Add("productId", productId);
				AppsFlyer.trackRichEvent("first_payment", eventValue2);
			}
		}

		public static void thirdLevelCompleted()
		{
			// thirdLevelCompleted
			if (!PlayerPrefs.HasKey(SINGLE_EVENT_KEY_thirdLevelCompleted))
			{
				PlayerPrefs.SetInt(SINGLE_EVENT_KEY_thirdLevelCompleted, 1);
				Dictionary<string, string> eventValue = new Dictionary<string, string>();
				eventValue.Add("value", "1");
				AppsFlyer.trackRichEvent("af_level_achieved", eventValue);
			}
		}

		public static void sendAgreeRequest()
		{
			if (PlayerPrefs.HasKey(SINGLE_EVENT_KEY_agreeRequestSent)) return;
			
			// The flag is written only in the success callback, so an unsupported platform, an
			// empty advertising id or a failed request leaves it unset and the next call tries
			// again.
			_instance.StartCoroutine(sendAgreeRequestImp(() => {
				// mark as sent
				PlayerPrefs.SetInt(SINGLE_EVENT_KEY_agreeRequestSent, 1);
			}));
		}
		
		static string getSavedOrCreateGuid(string key)
		{
			// Reusing the stored GUID keeps the same subject_request_id across retries. The first
			// call generates a GUID and saves it under the key.
			string guid = PlayerPrefs.GetString(key, string.Empty);
			if (string.IsNullOrEmpty(guid))
			{
				guid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(key, guid);
			}

			return guid;
		}
		
		static IEnumerator sendAgreeRequestImp(Action onSuccess)
		{
			string advertisingId = string.Empty;
			bool completed = false;
			// The callback can arrive on a later frame, so completed is polled once per frame
			// below. res is false when the platform cannot provide the identifier.
			bool res = Application.RequestAdvertisingIdentifierAsync((string advId, bool tracking, string error) => {
				advertisingId = advId;
				completed = true;
			});

			// if not supported 
			if (!res) yield break;
			
			while (!completed) yield return null;

			// validate advertisingId
			if (string.IsNullOrEmpty(advertisingId)) yield break;
			
			string subject_request_id = getSavedOrCreateGuid(ID_KEY_subjectRequestId);
			// UTC time to whole seconds with a literal Z suffix, as RFC 3339 expects.
			string timeRFC3339 = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
			string identityType = "android_advertising_id";
			Dictionary<string, string> subject_identities = new Dictionary<string, string>()
			{
				{"identity_type", identityType},
				{"identity_value", advertisingId},
				{"identity_format", "raw"}
			};
			Dictionary<string, object> obj = new Dictionary<string, object>() 
			{
				{"subject_request_id", subject_request_id},
				{"subject_request_type", "access"},
				{"submitted_time", timeRFC3339},
				{"property_id", Application.identifier},
				{"subject_identities", new object[] { subject_identities }},
			};
			string requestPayload = Json.ToJson(obj);
			Debug.Log("GDPR requestPayload: " + requestPayload);
			
			Dictionary<string, string> headers = new Dictionary<string, string>() 
			{
				{"Accept", "application/json"},
				{"Content-Type", "application/json"},
			};
			// Supplying a body makes WWW send a POST with the JSON payload and these headers. The
			// API token travels in the query string.
			var www = new WWW($"https://hq1.appsflyer.com/gdpr/opengdpr_requests?api_token={APPSFLAYER_API_TOKEN}", System.Text.Encoding.UTF8.GetBytes(requestPayload), headers);
			yield return www;
			
			// check for errors
			if (string.IsNullOrEmpty(www.error))
			{
				Debug.Log("GDPR success: " + www.text);
				
				onSuccess?.Invoke();
			}
			else
			{
				Debug.Log("GDPR error: " + www.error);
			}
		}
	}
}
