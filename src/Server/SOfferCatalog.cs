using System.Collections;
using System.Collections.Generic;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The offers the player data holds ("of", {offerId:{i, pt, t, p, op, r, ...}}).
    /// </summary>
    public static class SOfferCatalog
    {
        private const string KEY_OFFERS = "of";

        /// <summary>
        /// The offers of the active actions, by offer id.
        /// </summary>
        public static Dictionary<int, JsonData> getAvailable(JsonData activeActions)
        {
            Dictionary<int, JsonData> available = new Dictionary<int, JsonData>();
            JsonData offers = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_OFFERS);
            foreach (string id in ((IDictionary)activeActions).Keys)
            {
                if (offers.hasOwnProperty(id))
                {
                    available[int.Parse(id)] = offers[id];
                }
            }
            return available;
        }

        public static JsonData getOffer(int id)
        {
            JsonData offers = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_OFFERS);
            return offers.hasOwnProperty(id.ToString()) ? offers[id.ToString()] : null;
        }
    }
}
