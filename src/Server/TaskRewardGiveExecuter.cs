/*
 * Parses map id i and task id t as integers, in that order, and passes both to
 * SRewardController.giveBonusAction.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
    public static class TaskRewardGiveExecuter
    {
        public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
        {
            SUtils.debugParams(request, "rg");

			int mapId = int.Parse(request.data["i"].ToString());
			int taskId = int.Parse(request.data["t"].ToString());
			
			SRewardController controller = new SRewardController(request, onComplete);
			controller.giveBonusAction(mapId, taskId);
        }
    }
}
