/*
 * Turns timed offers into active actions. setActionTimeAction scans every offer in the player
 * data. For each one that has an "at" duration and no active action yet, it adds an end time. It
 * then writes the active actions back at once and replies with an OK envelope.
 */
using System;
using System.Collections;
using Engine.Net;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     Starts the timed offers.
    /// </summary>
    public class SOverallController : IHaveResponse
    {
        private const string KEY_OFFERS = "of";
        private const string FIELD_ACTION_TIME = "at";
        private const string FIELD_END_TIME = "time";

        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SOverallController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        /// <summary>
        /// Each offer with an action time ("at", seconds) that is not active yet becomes an active
        /// action ending at startTime + at.
        /// </summary>
        public void setActionTimeAction(int startTime)
        {
            ISUser user = LocalServer.instance.user;
            JsonData activeActions = user.getActiveActionData();
            JsonData offers = (JsonData)LocalDataManager.getDataByKey(string.Empty, KEY_OFFERS);
            foreach (string id in ((IDictionary)offers).Keys)
            {
                // Offers that are already active keep their end time, so calling again does not
                // extend them. For example, startTime 1000 and at 3600 give {"time":4600}.
                if (offers[id].hasOwnProperty(FIELD_ACTION_TIME) && !activeActions.hasOwnProperty(id))
                {
                    JsonData action = new JsonData();
                    action[FIELD_END_TIME] = startTime + offers[id][FIELD_ACTION_TIME].toInt();
                    activeActions[id] = action;
                }
            }
            // Written even when nothing was added. setActiveActions writes the top-level "aa"
            // block at once, so no save() follows.
            user.setActiveActions(activeActions);
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            return JsonMapper.ToJson(new WrapperResponse { response = new OkResponce() });
        }
    }
}
