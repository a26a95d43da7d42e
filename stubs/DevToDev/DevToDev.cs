// Stand-in for the devtodev analytics SDK: nothing is sent; every call is recorded in order in the
// stand-in-only Analytics.events as "<Call> <arguments>", e.g. "StartProgressionEvent 3".
using System.Collections.Generic;
using System.Linq;

namespace DevToDev
{
    public enum Gender { Unknown, Male, Female }

    public class SocialNetwork
    {
        public static readonly SocialNetwork Facebook = new SocialNetwork("fb");
        private readonly string _name;
        private SocialNetwork(string name) { _name = name; }
        public override string ToString() { return _name; }
    }

    public class CustomEventParams
    {
        private readonly List<string> _params = new List<string>();
        public void AddParam(string key, string value) { _params.Add(key + "=" + value); }
        public void AddParam(string key, int value) { _params.Add(key + "=" + value); }
        public void AddParam(string key, long value) { _params.Add(key + "=" + value); }
        public void AddParam(string key, double value) { _params.Add(key + "=" + value); }
        public override string ToString() { return string.Join(",", _params); }
    }

    public class ProgressionEventParams
    {
        public bool successfulCompletion;
        public void SetSuccessfulCompletion(bool isCompleted) { successfulCompletion = isCompleted; }
    }

    public class LocationEventParams : ProgressionEventParams
    {
    }

    public class ActiveUser
    {
        public string Photo { set { Analytics.record("Photo", value); } }
        public Gender Gender { set { Analytics.record("Gender", value); } }
        public int Age { set { Analytics.record("Age", value); } }
    }

    public static class Analytics
    {
        public static readonly List<string> events = new List<string>();
        public static readonly ActiveUser ActiveUser = new ActiveUser();

        internal static void record(string call, params object[] args)
        {
            events.Add((call + " " + string.Join(" ", args.Select(a => a?.ToString()))).TrimEnd());
        }

        public static string ApplicationVersion { set { record("ApplicationVersion", value); } }
        public static string UserId { set { record("UserId", value); } }

        /// <summary>
        /// Only the app key is recorded and the secret key is dropped, whereas the devtodev SDK
        /// needs both keys to initialize.
        /// </summary>
        public static void Initialize(string appKey, string secretKey) { record("Initialize", appKey); }
        public static void StartSession() { record("StartSession"); }
        public static void EndSession() { record("EndSession"); }
        public static void SocialNetworkConnect(SocialNetwork network) { record("SocialNetworkConnect", network); }
        public static void SocialNetworkPost(SocialNetwork network, string reason) { record("SocialNetworkPost", network, reason); }
        public static void CustomEvent(string eventName, CustomEventParams eventParams) { record("CustomEvent", eventName, eventParams); }
        public static void Tutorial(int step) { record("Tutorial", step); }
        public static void CurrentLevel(int level) { record("CurrentLevel", level); }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, Dictionary<string, int> resources)
        {
            record("InAppPurchase", purchaseId, purchaseType, purchaseAmount,
                string.Join(",", resources.Select(r => r.Key + "=" + r.Value)));
        }

        public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            record("RealPayment", paymentId, inAppPrice, inAppName, inAppCurrencyISOCode);
        }

        public static void StartProgressionEvent(string locationName, ProgressionEventParams eventParams)
        {
            // The event params, including the successful-completion flag, are not recorded here
            // and only the location name is, whereas the devtodev SDK reports the params with the
            // progression event.
            record("StartProgressionEvent", locationName);
        }
    }
}
