/*
 * Unpacks the level completion request into SLevelController.completeAction: l and g as integers,
 * t and a as text, s and h as flags that are true only for the value 1, and f as an integer.
 */
using Engine.Net;
using System;


namespace Server
{
    public static class LevelCompleteExecuter
    {
        public static void execute(URLRequest request,  Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "lc");
            
            SLevelController controller = new SLevelController(request, onComplete);

            controller.completeAction(
                int.Parse((string)request.data["l"]),
                int.Parse(request.data["g"].ToString()),
                (string)request.data["t"],
                (string)request.data["a"],
                (int)request.data["s"] == 1,
                (int)request.data["h"] == 1,
                (int)request.data["f"]);

        }
    }
}
