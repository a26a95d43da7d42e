// Stand-in for the ironSource ads SDK (IronSource.Agent, IronSourceEvents, IronSourceConfig,
// IronSourceError, IronSourcePlacement): no ad network. No rewarded video is available until a test's
// own call makes one (stand-in-only makeRewardedVideoAvailable); a shown video rewards only when the
// test finishes watching it (stand-in-only finishRewardedVideo). The offerwall is never available.
using System;
using System.Collections.Generic;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public string appKey;
    private bool _videoAvailable;
    private bool _videoShowing;

    public static string unityVersion()
    {
        // Returns a fixed string here, whereas the real SDK returns its plugin version.
        return "stand-in";
    }

    public void init(string appKey)
    {
        this.appKey = appKey;
    }

    /// <summary>
    /// Does nothing here, whereas the real SDK checks the integration and writes what it finds to
    /// the log.
    /// </summary>
    public void validateIntegration()
    {
    }

    public string getAdvertiserId()
    {
        // Always empty here, unlike the real SDK, which gives the device's advertising id where
        // one exists.
        return "";
    }

    public bool isRewardedVideoAvailable()
    {
        return _videoAvailable;
    }

    public void showRewardedVideo()
    {
        if (!_videoAvailable)
        {
            IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdShowFailedEvent, new IronSourceError(509, "No ads to show"));
            return;
        }
        _videoShowing = true;
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdOpenedEvent);
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdStartedEvent);
    }

    public bool isOfferwallAvailable()
    {
        return false;
    }

    public void showOfferwall()
    {
        IronSourceEvents.raise(IronSourceEvents.onOfferwallShowFailedEvent, new IronSourceError(509, "No offerwall"));
    }

    /// <summary>
    /// Raises neither the credited nor the credits-failed event here, whereas the real SDK answers
    /// with one of them.
    /// </summary>
    public void getOfferwallCredits()
    {
    }

    /// <summary>Stand-in-only: the network has a rewarded video to show.</summary>
    public void makeRewardedVideoAvailable()
    {
        setVideoAvailable(true);
    }

    /// <summary>Stand-in-only: the user watched the shown video to the end; nothing when none is shown.</summary>
    public void finishRewardedVideo()
    {
        if (!_videoShowing)
            return;
        _videoShowing = false;
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdEndedEvent);
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdRewardedEvent, new IronSourcePlacement("Virtual Item", 1));
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAdClosedEvent);
        setVideoAvailable(false);
    }

    private void setVideoAvailable(bool available)
    {
        _videoAvailable = available;
        IronSourceEvents.raise(IronSourceEvents.onRewardedVideoAvailabilityChangedEvent, available);
    }
}

public static class IronSourceEvents
{
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdStartedEvent;
    public static Action onRewardedVideoAdEndedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static Action onOfferwallClosedEvent;
    public static Action onOfferwallOpenedEvent;
    public static Action<IronSourceError> onOfferwallShowFailedEvent;
    public static Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
    public static Action<bool> onOfferwallAvailableEvent;

    internal static void raise(Action e) { e?.Invoke(); }
    internal static void raise<T>(Action<T> e, T arg) { e?.Invoke(arg); }
}

public class IronSourceConfig
{
    public static readonly IronSourceConfig Instance = new IronSourceConfig();
    public bool clientSideCallbacks;

    public void setClientSideCallbacks(bool status)
    {
        clientSideCallbacks = status;
    }
}

public class IronSourceError
{
    private readonly int _code;
    private readonly string _description;

    public IronSourceError(int code, string description)
    {
        _code = code;
        _description = description;
    }

    public int getCode() { return _code; }
    public string getDescription() { return _description; }
}

public class IronSourcePlacement
{
    private readonly string _rewardName;
    private readonly int _rewardAmount;

    public IronSourcePlacement(string rewardName, int rewardAmount)
    {
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getRewardName() { return _rewardName; }
    public int getRewardAmount() { return _rewardAmount; }
}
