/*
 * Casts field i to a string before parsing, so it must arrive as text, then passes the integer to
 * SViralQuestController.setPostIdAction.
 */
using System;
using Engine.Net;

namespace Server
{
	public class ViralQuestControllerExecuter
	{
		public ViralQuestControllerExecuter()
		{
		}

		public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
		{
			SUtils.debugParams(request, "vp");

			SViralQuestController controller = new SViralQuestController(request, onComplete);
			controller.setPostIdAction(int.Parse((string)request.data["i"]));
		}
	}
}
