/*
 * Reads tutorial state t through ToString, so the value is passed on as text whatever its type,
 * and hands it to SProfileController.updateTutorialAction.
 */
using System;
using Engine.Net;

namespace Server
{
    public class TutorialUpdateExecuter
    {
        public TutorialUpdateExecuter()
        {
        }

        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "pt");

            string tutorial = request.data["t"].ToString();
            
            SProfileController controller = new SProfileController(request, onComplete);
            controller.updateTutorialAction(tutorial);
        }
    }
}
