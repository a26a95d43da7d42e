using System;
using Engine.Net;
using LitJson;

namespace Server
{
    /// <summary>
    ///     The viral quest: the wall post.
    /// </summary>
    public class SViralQuestController : IHaveResponse
    {
        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SViralQuestController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        /// <summary>
        /// Post id 1 marks the wall post of the quest done, any other marks it not done.
        /// </summary>
        public void setPostIdAction(int postId)
        {
            JsonData quest = LocalServer.instance.user.getViralQuest();
            if (quest == null || !quest.IsObject)
            {
                quest = new JsonData();
                quest.SetJsonType(JsonType.Object);
            }
            quest[SBaseUser.FIELD_VIRAL_WALL_POST] = postId == 1;
            LocalServer.instance.user.setViralQuest(quest);
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            return JsonMapper.ToJson(new WrapperResponse { response = new OkResponce() });
        }
    }
}
