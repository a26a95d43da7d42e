/*
 * Calls SProductController.energyAction with the request and callback. It reads no parameters and
 * is the only handler here that skips SUtils.debugParams.
 */
using Engine.Net;
using System;

namespace Server
{
    public class UpdateProductsTimerExecuter
    {
        public UpdateProductsTimerExecuter()
        {
        }

        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SProductController controller = new SProductController(request, onComplete);
            controller.energyAction();
        }
    }
}
