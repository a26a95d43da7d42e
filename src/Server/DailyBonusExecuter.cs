/*
 * Handles the daily bonus request with no parameters of its own, passing only the request and
 * callback to SDailyController before calling receiveAction.
 */
using System;
using Engine.Net;

namespace Server
{
    public class DailyBonusExecuter
    {
        public DailyBonusExecuter()
        {
        }

        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "dr");
            
            SDailyController controller = new SDailyController(request, onComplete);
            controller.receiveAction();
        }
    }
}
