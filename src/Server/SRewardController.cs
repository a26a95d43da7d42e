using System;
using System.Xml;
using Engine.Net;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     Gives the rewards of an opened chest, a chef's help and a finished map task.
    /// </summary>
    public class SRewardController : IHaveResponse
    {
        private readonly Action<object, URLRequest> _onComplete;
        private readonly URLRequest _request;

        public SRewardController(URLRequest request, Action<object, URLRequest> callback)
        {
            _onComplete = callback;
            _request = request;
        }

        public void giveChestAction(int chestId)
        {
            new SChestLocation().giveBonus(chestId);
            LocalServer.instance.user.save();
            _onComplete(createResponse(), _request);
        }

        public void giveChiefHelpAction(int chiefId)
        {
            new SChiefsHelpLocation().giveBonus(chiefId);
            LocalServer.instance.user.save();
            _onComplete(createResponse(), _request);
        }

        /// <summary>
        /// A task of the map whose progress reached its need and whose reward is not taken gives
        /// its reward in gold, once.
        /// </summary>
        public void giveBonusAction(int mapId, int taskId)
        {
            STask tasks = new STask();
            JsonData task = tasks.getTask(mapId, taskId);
            XmlNode taskXml = LocalServer.instance.gameXML["tasks"].findChild(x => x.attrAsInt("id") == taskId);
            if (task != null && task["s"].toInt() == 0 && task["c"].toInt() >= taskXml.attrAsInt("need"))
            {
                task["s"] = 1;
                tasks.setTask(mapId, taskId, task);
                tasks.save();
                LocalServer.instance.user.addGold(taskXml.attrAsInt("reward"));
                LocalServer.instance.user.save();
            }
            _onComplete(createResponse(), _request);
        }

        public string createResponse()
        {
            return JsonMapper.ToJson(new WrapperResponse { response = new OkResponce() });
        }
    }
}
