/*
 * Reads item id i as text and upgrade count u as an integer, then calls
 * SItemController.buyItemAction. Unlike in ItemsUseExecuter, the item id is never parsed as a
 * number.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class ItemsBuyExecuter
    {
            public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
            {
            SUtils.debugParams(request, "ib");

            string itemId = request.data["i"].ToString();
            int numUpgrades = int.Parse(request.data["u"].ToString());
            
            SItemController controller = new SItemController(request, onComplete);
            controller.buyItemAction(itemId, numUpgrades);
        }
    }
}
