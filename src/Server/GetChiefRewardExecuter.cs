/*
 * Parses level id i as an integer and passes it to SRewardController.giveChiefHelpAction, built
 * with the request and callback.
 */
using Engine.Net;
using UnityEngine;
using System;

namespace Server
{
	public static class GetChiefRewardExecuter
	{
		public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
		{
			SUtils.debugParams(request, "rh");

			int levelId = int.Parse(request.data["i"].ToString());

			SRewardController controller = new SRewardController(request, onComplete);
			controller.giveChiefHelpAction(levelId);
		}
	}
}
