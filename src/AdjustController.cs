/*
 * Starts the Adjust SDK when the component starts, and exposes static helpers that turn game
 * milestones into Adjust events. Each helper gets its event token from AdjustConstants.GetPlural,
 * builds an AdjustEvent and passes it to Adjust.trackEvent. Start also routes SDK log lines and
 * session results to Debug.Log.
 */
using com.adjust.sdk;
using UnityEngine;

public class AdjustController : MonoBehaviour
{
	/// <summary>
	/// App token handed to AdjustConfig in Start.
	/// </summary>
	const string APP_TOKEN = "YOUR_ADJUST_APP_TOKEN";

	void Start ()
	{
		// Create a config object and set the environment to production.
		AdjustConfig config = new AdjustConfig(APP_TOKEN, AdjustEnvironment.Production, true);
		// Change the log level.
		config.setLogLevel(AdjustLogLevel.Verbose);
		// Set log delegate.
		config.setLogDelegate((msg) => { Debug.Log("[ adjust ]" + msg); });
		// Set session success and failure delegates.
		config.setSessionSuccessDelegate(sessionSuccessCallback, "Adjust");
		config.setSessionFailureDelegate(sessionFailureCallback, "Adjust");
        // Launch the SDK and start tracking.
		Adjust.start(config);
	}

	/// <summary>
	/// Both session callbacks only log a marker and never read the payload object they receive.
	/// </summary>
	public void sessionSuccessCallback(AdjustSessionSuccess sessionSuccessData)
	{
		Debug.Log("[ adjust ] :: setSessionSuccess");
	}
	public void sessionFailureCallback(AdjustSessionFailure sessionFailureData)
	{
		Debug.Log("[ adjust ] :: setSessionFailure");
	}

	public static void onLogin()
    {
        // Of the static helpers, onLogin is the only one that also logs after tracking.
        AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(AdjustConstants.FB_LOGIN));
        Adjust.trackEvent(ev);
		Debug.Log("[ adjust ] :: FB_LOGIN ");
    }

	public static void onTutorialComplete()
    {
        AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(AdjustConstants.TUTORIAL_COMPLETE));
        Adjust.trackEvent(ev);
    }
    
    public static void onFirstPurchase()
    {
        AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(AdjustConstants.FIRST_PURCHASE));
        Adjust.trackEvent(ev);
    }

	/// <summary>
	/// price and the currency code iso become the event revenue, and transactionId is attached
	/// before the event is tracked.
	/// </summary>
	public static void onRevenueEvent(string iso, double price, string transactionId)
	{
		AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(AdjustConstants.REVENUE));
		ev.setRevenue(price, iso);
		ev.setTransactionId(transactionId);
		Adjust.trackEvent(ev);
	}
	
    public static void onRevEvent()
    {
        AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(AdjustConstants.REV_EVENTS));
        Adjust.trackEvent(ev);
    }

	public static void onLevelComplete(int level)
	{
		// Only levels 5 and 10 produce an event. For example, level 7 returns without tracking
		// anything.
		if (level == 5 || level == 10)
		{
			// Level 5 selects LEVEL5_COMPLETE, so only level 10 reaches LEVEL10_COMPLETE.
			AdjustEvent ev = new AdjustEvent(AdjustConstants.GetPlural(level == 5 ? AdjustConstants.LEVEL5_COMPLETE : AdjustConstants.LEVEL10_COMPLETE));
			Adjust.trackEvent(ev);
		}
	}


}
