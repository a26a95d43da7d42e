/*
 * Parses kitchen id i as an integer and passes it to SLevelController.buyBlockPostAction, the same
 * controller used for level start and completion.
 */
using Engine.Net;
using UnityEngine;

namespace Server
{
    using System;

    public static class PostOpenExecuter
    {
        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "lb");


            int kitchenId = int.Parse(request.data["i"].ToString());
            
            SLevelController controller = new SLevelController(request, onComplete);
            controller.buyBlockPostAction(kitchenId);

        }

    }
}
