/*
 * Handles bonus-level requests on the local server. startAction and completeAction each run an
 * SBonusLevelLocation step, then pass a JSON reply and the original request to the callback given
 * at construction. Start replies with a plain OK wrapper. Complete also saves the user and replies
 * with the stars granted and the user's current energy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Engine.Net;
using LitJson;

using utils;
using data;

namespace Server
{
	/// <summary>
	/// Класс обработчик запроса на сервер о событиях, связанных с бонусными уровнями
	/// </summary>
	public class SBonusLevelController : IHaveResponse {

		private Action<System.Object, URLRequest> _onComplete = null;

		private URLRequest _request = null;

		private Dictionary<string, object> pairs;
		
		public SBonusLevelController(URLRequest request, Action<System.Object, URLRequest> callback)
		{
			_onComplete = callback;
			_request = request;
		}

		/// <summary>
		/// Начинает бонус уровень
		/// </summary>
		public void startAction(int l, string i) {
		
			SBonusLevelLocation loc = new SBonusLevelLocation ();
			loc.start (l, i);

			_onComplete(createResponse(), _request);
		}

		/// <summary>
		/// Формирует ответ
		/// </summary>
		public string createResponse () {
			WrapperResponse responseWrapper = new WrapperResponse();
			OkResponce responseData = new OkResponce();
			responseWrapper.response = responseData;
			
			return JsonMapper.ToJson (responseWrapper);
		}

		public void completeAction (int lvlId, int gold, string tsk, bool passedStatus = false)
		{
			JsonData data = null;
			// An empty task string leaves the task data null instead of parsing it.
			if(tsk != string.Empty) {
				data = externalLib.Json.ToObject (tsk);
			}

			SBonusLevelLocation loc = new SBonusLevelLocation ();
			loc.complete (lvlId, gold, data, passedStatus);
			LocalServer.instance.user.save ();

			LevelCompleteBodyResponce responseData = new LevelCompleteBodyResponce ();
			Dictionary<string, object> responseBody = new Dictionary<string, object> ();

			// Stars can only be read after complete, because the location sets them during that
			// call.
			responseData.s = loc.getGivenStars();
			responseData.u = new UserBodyResponce();
            responseData.u.e = LocalServer.instance.user.getEnergy();

			// The body is sent as a dictionary keyed s and u, holding the same objects as
			// responseData.
			responseBody ["s"] = responseData.s;
			responseBody ["u"] = responseData.u;

			WrapperWithStatusResponse resp = new WrapperWithStatusResponse();
			resp.response = responseBody;
			_onComplete(LitJson.JsonMapper.ToJson (resp), _request);
		}
	}
}
