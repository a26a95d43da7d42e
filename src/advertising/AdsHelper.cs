using System.Xml;
using Models;
using UnityEngine;
using utils;
using Xmls;

namespace advertising
{
    /// <summary>
    /// Rewarded-ad limits from ads.xml: each tag may be watched views_number times in a period of
    /// reset_intervall_minutes that starts with its first showing, and only from start_showing_level.
    /// Views and the period start are kept in PlayerPrefs.
    /// </summary>
    public static class AdsHelper
    {
        private const string VIEWS_KEY = "ADS_VIEWS_";
        private const string DATE_KEY = "ADS_DATE_";

        public static bool IsFirstShowing(string tag)
        {
            return !PlayerPrefs.HasKey(DATE_KEY + tag);
        }

        public static void AssignDateForAdsTag(string tag, long serverTime)
        {
            PlayerPrefs.SetString(DATE_KEY + tag, serverTime.ToString());
        }

        /// <summary>
        /// Counts one watched ad of the tag.
        /// </summary>
        public static void updateHeyzapPrefs(string tag, AdvertismentXmlWrapper xml)
        {
            PlayerPrefs.SetInt(VIEWS_KEY + tag, PlayerPrefs.GetInt(VIEWS_KEY + tag) + 1);
        }

        public static bool isLimitRiched(string tag, AdvertismentXmlWrapper xml)
        {
            return PlayerPrefs.GetInt(VIEWS_KEY + tag) >= xml.getAdTotalViews(tag);
        }

        public static bool availableByLevel(string tag, AdvertismentXmlWrapper xml, IMUser user)
        {
            return user.level >= xml.getAdStartLevel(tag);
        }

        /// <summary>
        /// Seconds until the tag's period ends by the device clock; negative once it has ended.
        /// </summary>
        public static long GetTimeLeft(string tag, AdvertismentXmlWrapper xml)
        {
            return periodEnd(tag, xml) - TimeHelper.unixTimeStamp();
        }

        /// <summary>
        /// Starts a new period (no views, no start) for every tag whose period has ended at serverTime.
        /// </summary>
        public static void CheckAndApplyTimeResetLimits(long serverTime, AdvertismentXmlWrapper xml)
        {
            foreach (XmlNode ad in xml.getAds())
            {
                string tag = XmlDataAdapter.attrAsString(ad, "id");
                if (!IsFirstShowing(tag) && periodEnd(tag, xml) <= serverTime)
                {
                    PlayerPrefs.DeleteKey(DATE_KEY + tag);
                    PlayerPrefs.DeleteKey(VIEWS_KEY + tag);
                }
            }
        }

        private static long periodEnd(string tag, AdvertismentXmlWrapper xml)
        {
            return long.Parse(PlayerPrefs.GetString(DATE_KEY + tag, "0")) + xml.getAdsViewsResetTime(tag) * 60L;
        }
    }
}
