/*
 * Parses offer id i as an integer and passes it to SOfferController.buyAction. The public
 * constructor is empty, and execute is static, so it needs no instance.
 */
using System;
using Engine.Net;
using UnityEngine;

namespace Server
{
    public class BuyOfferExecuter
    {
        public BuyOfferExecuter()
        {
        }

        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "ob");
            int offerId = int.Parse(request.data["i"].ToString());

            SOfferController controller = new SOfferController(request, onComplete);
            controller.buyAction(offerId);
        }
    }
}
