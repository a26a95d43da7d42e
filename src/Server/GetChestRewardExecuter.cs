/*
 * Parses chest id i as an integer and passes it to SRewardController.giveChestAction, built with
 * the request and callback.
 */
using Engine.Net;
using UnityEngine;

using System;

namespace Server
{
	public static class GetChestRewardExecuter
	{
		public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
		{
			SUtils.debugParams(request, "rc");

			int id = int.Parse(request.data["i"].ToString());

			SRewardController controller = new SRewardController(request, onComplete);
			controller.giveChestAction(id);
		}
	}
}
