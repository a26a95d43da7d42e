/*
 * Answers the offer requests on the local server. getActiveAction joins the player's active
 * actions with their offer data from SOfferCatalog and replies with both. buyAction charges an
 * offer's money price and grants every reward through the user and a new SItem. It then saves both
 * and replies with an OK envelope. Each instance holds one request and its callback, and each
 * public action calls that callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine.Net;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The offers: the active ones with their data, and the purchase of one paid in money.
    /// </summary>
    public class SOfferController : IHaveResponse
    {
        /// <summary>
        /// Only this price type is charged here; other price types get their rewards without a
        /// deduction in this method.
        /// </summary>
        private const string PRICE_TYPE_MONEY = "money";
        private const string RESPOND_FIELD_ACTIVE_ACTIONS = "aa";
        private const string RESPOND_FIELD_OFFERS = "of";

        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SOfferController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        /// <summary>
        /// Replies {"aa": active actions, "of": their offers}.
        /// </summary>
        public void getActiveAction()
        {
            JsonData activeActions = LocalServer.instance.user.getActiveActionData();
            // Set to an object type so "of" is a JSON object even when no offer matches.
            JsonData offers = new JsonData();
            offers.SetJsonType(JsonType.Object);
            // Only active actions that have an entry in "of" appear here; an action with no offer
            // data is still present in "aa".
            foreach (KeyValuePair<int, JsonData> offer in SOfferCatalog.getAvailable(activeActions))
            {
                offers[offer.Key.ToString()] = offer.Value;
            }
            JsonData response = new JsonData();
            response[RESPOND_FIELD_ACTIVE_ACTIONS] = activeActions;
            response[RESPOND_FIELD_OFFERS] = offers;
            // Wrapped by hand in the same {"response":{...}} envelope that createResponse builds
            // through WrapperResponse.
            JsonData reply = new JsonData();
            reply["response"] = response;
            _onComplete(reply.ToJson(), _request);
        }

        /// <summary>
        /// Takes the offer's price when it is paid in money (pt "money") and gives its rewards
        /// ("r": {"1":{"gold":n}, "2":{"itemId":n}, ...}; "nt" is unlimited energy in seconds).
        /// </summary>
        public void buyAction(int offerId)
        {
            ISUser user = LocalServer.instance.user;
            JsonData offer = SOfferCatalog.getOffer(offerId);
            if (offer.hasOwnProperty("pt") && offer["pt"].ToString() == PRICE_TYPE_MONEY)
            {
                // "p" may be fractional. It is parsed with the invariant culture so "1.5" reads
                // the same under any device locale, then rounded to a whole amount of money.
                user.decMoney(SUtils.round(double.Parse(offer["p"].ToString(), System.Globalization.CultureInfo.InvariantCulture)));
            }
            SItem items = new SItem();
            // "r" is an array of groups, each an object of reward id to count. Every key of every
            // group is granted.
            foreach (JsonData group in offer["r"].toArray())
            {
                foreach (string id in ((IDictionary)group).Keys)
                {
                    int count = group[id].toInt();
                    // Named currencies go to the user, and keys and energy are also accepted under
                    // their item ids; any other id becomes an inventory item. For example,
                    // {"gold":500} adds 500 gold and {"nt":3600} adds 3600 seconds of unlimited
                    // energy.
                    switch (id)
                    {
                        case "gold":
                            user.addGold(count);
                            break;
                        case "money":
                            user.addMoney(count);
                            break;
                        case "keys":
                        case SItem.ITEM_KEYS:
                            user.addKeys(count);
                            break;
                        case "energy":
                        case SItem.ITEM_ENERGY:
                            user.addEnergy(count);
                            break;
                        case "nt":
                            user.addInfinityEnegryTime(count);
                            break;
                        default:
                            items.addItem(id, count);
                            break;
                    }
                }
            }
            // The inventory and the user block are both saved before the reply is sent.
            items.save();
            user.save();
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            // An OK body in the response envelope; the purchase reply carries no other data.
            return JsonMapper.ToJson(new WrapperResponse { response = new OkResponce() });
        }
    }
}
