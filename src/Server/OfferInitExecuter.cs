/*
 * Parses field i as an integer start time and passes it to SOverallController.setActionTimeAction.
 * A value outside int range makes int.Parse throw OverflowException.
 */
using System;
using Engine.Net;

namespace Server
{
    public class OfferInitExecuter
    {
        public OfferInitExecuter()
        {
        }

        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "oi");

            int startActionTime = int.Parse(request.data["i"].ToString());
            
            SOverallController controller = new SOverallController(request, onComplete);
            controller.setActionTimeAction(startActionTime);
        }
    }
}
