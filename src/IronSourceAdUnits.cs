/*
 * Exposes fixed lowercase ad unit identifier strings, one per ad format, as read-only static
 * properties so that every caller uses the same spelling.
 */
using UnityEngine;

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO
    {
        get
        {
            return "rewardedvideo";
        }
    }

    public static string INTERSTITIAL
    {
        get
        {
            return "interstitial";
        }
    }

    public static string OFFERWALL
    {
        get
        {
            return "offerwall";
        }
    }

    public static string BANNER
    {
        get
        {
            return "banner";
        }
    }
}
