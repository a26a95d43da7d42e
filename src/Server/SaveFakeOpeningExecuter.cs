/*
 * Passes field i as text to SItemController.openAction. The value is not parsed, so an id in any
 * form reaches the controller.
 */
using System;
using Engine.Net;

namespace Server
{
	public class SaveFakeOpeningExecuter
	{
		public SaveFakeOpeningExecuter()
		{
		}

		public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
		{
			SUtils.debugParams(request, "io");
			
			SItemController controller = new SItemController(request, onComplete);
			controller.openAction(request.data["i"].ToString());
		}
	}
}
