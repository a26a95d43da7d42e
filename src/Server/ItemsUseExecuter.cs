/*
 * Parses item id i as an integer, so a non-numeric id throws FormatException before
 * SItemController.useItemAction is reached.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class ItemsUseExecuter
    {
        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "iu");

            int itemId = int.Parse(request.data["i"].ToString());
            
            SItemController controller = new SItemController(request, onComplete);
            controller.useItemAction(itemId);
        }
    }
}
