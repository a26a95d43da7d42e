/*
 * Passes the active offers request, with no parsed parameters, to
 * SOfferController.getActiveAction.
 */
using System;
using Engine.Net;

namespace Server
{
	public class GetActiveOffersExecuter
	{
		public static void execute(URLRequest request, Action<object, URLRequest> onComplete)
		{
			SUtils.debugParams(request, "oa");

			SOfferController controller = new SOfferController(request, onComplete);
			controller.getActiveAction();
		}
	}
}
