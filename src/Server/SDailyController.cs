/*
 * Handles the daily bonus request. receiveAction lets SDailyLocation grant the bonus, saves the
 * user, then passes an OK JSON reply and the original request to the constructor's callback.
 */
using UnityEngine;
using System;

using Engine.Net;
using LitJson;

using utils;
using data;
using externalLib;

namespace Server
{

	public class SDailyController : IHaveResponse {

		private Action<object, URLRequest> _onComplete = null;

		private URLRequest _request = null;
		
		public SDailyController(URLRequest request, Action<object, URLRequest> callback)
		{
			_onComplete = callback;
			_request = request;
		}


		public void receiveAction() {
			SDailyLocation loc = new SDailyLocation ();
			loc.giveBonus ();
			// The save follows giveBonus so the granted values are stored before replying.
			LocalServer.instance.user.save ();
			
			_onComplete(createResponse(), _request);
		}

		public string createResponse () {
			WrapperResponse responseWrapper = new WrapperResponse();
			OkResponce responseData = new OkResponce();
			responseWrapper.response = responseData;
			
			return JsonMapper.ToJson (responseWrapper);
		}
	}
}
