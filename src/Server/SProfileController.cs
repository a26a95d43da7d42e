using System;
using Engine.Net;
using LitJson;

namespace Server
{
    /// <summary>
    ///     The player's profile: the tutorial steps done.
    /// </summary>
    public class SProfileController : IHaveResponse
    {
        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SProfileController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        /// <summary>
        /// tutorial: JSON of the steps {"stepId": value} to merge into the tutorial state.
        /// </summary>
        public void updateTutorialAction(string tutorial)
        {
            LocalServer.instance.user.updateTutorialNew(externalLib.Json.ToObject(tutorial));
            LocalServer.instance.user.save();
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            return JsonMapper.ToJson(new WrapperResponse { response = new OkResponce() });
        }
    }
}
