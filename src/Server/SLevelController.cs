/*
 * Answers level requests offline: starting a level, completing it and buying a block post. Each
 * runs through SLevelLocation and is reported to the callback as JSON along with the original
 * request. Start replies with the user's energy and energy time and queues both for saving.
 * Completion builds a fuller reply with stars, energy, active actions and offers, plus viral quest
 * data past a level threshold.
 */
using System;
using Engine.Net;

namespace Server
{
  public class SLevelController : IHaveResponse
  {
    public static string RESPOND_FIELD_active_actions = "aa";
    public static string RESPOND_FIELD_common_data = "d";
    public static string RESPOND_FIELD_common_data_actions_list = "a";
    public static string RESPOND_FIELD_common_offers = "of";
    public static string RESPOND_FIELD_bank_coefficient = "bk";
    public static string RESPOND_FIELD_shop_sales = "ss";
    public static string RESPOND_FIELD_bank_n_payment_action = "bp";
    public static string RESPOND_FIELD_bank_n_payment_winner_data = "bw";
    public static string RESPOND_FIELD_benefit_next_payment_action = "bn";
    private global::System.Action<object, URLRequest> _onComplete;
    private URLRequest _request;
    private System.Collections.Generic.Dictionary<string, object> pairs;

    public SLevelController(URLRequest request, global::System.Action<object, URLRequest> callback)
    {
      this._onComplete = callback;
      this._request = request;
    }

    public void startAction(int uid, int l, string i, bool g = false)
    {
      new SLevelLocation().start(l, i);
      // The response is built after start so it carries the energy start has already changed;
      // pairs is cleared between the two updates so each carries one key.
      string response = this.createResponse();
      this.pairs = new System.Collections.Generic.Dictionary<string, object>();
      this.pairs.Add("e", LocalServer.instance.user.getEnergy());
      LocalDataManager.asyncDataUpdate("u", "e", this.pairs);
      this.pairs.Clear();
      this.pairs.Add("et", LocalServer.instance.user.getEnergyTime());
      LocalDataManager.asyncDataUpdate("u", "et", this.pairs);
      this._onComplete(response, this._request);
    }

    public string createResponse()
    {
      return LitJson.JsonMapper.ToJson(new WrapperResponse()
      {
        response = new UserResponce()
        {
          u = new UserBodyResponce()
          {
            e = LocalServer.instance.user.getEnergy(),
            et = LocalServer.instance.user.getEnergyTime()
          }
        }
      });
    }

    public void completeAction(int l, int g, string t, string a, bool s = false, bool h = false, int f = 0)
    {
      // The t argument is parsed as JSON and passed to complete together with the other values.
      LitJson.JsonData data = externalLib.Json.ToObject(t);
      SLevelLocation levelLocation = new SLevelLocation();
      levelLocation.complete(l, g, data, a, s);
      LitJson.JsonData response = new LitJson.JsonData();
      response.SetJsonType(LitJson.JsonType.Object);
      // The last level is read after complete runs, and viral quest data is added only from
      // SViralQuestLocation.SHOW_AFTER_LEVEL onward.
      if (LocalServer.instance.progress.getLastLevel() >= SViralQuestLocation.SHOW_AFTER_LEVEL)
      {
        SViralQuestLocation viralQuestLocation = new SViralQuestLocation();
        viralQuestLocation.passEnterInGroup();
        response["vq"] = viralQuestLocation.getData();
      }
      // The user is saved before energy and active action data are read for the reply.
      LocalServer.instance.user.save();
      response["s"] = levelLocation.getGivenStars();
      response["u"] = new LitJson.JsonData();
      response["u"]["e"] = LocalServer.instance.user.getEnergy();
      LitJson.JsonData activeActionData = LocalServer.instance.user.getActiveActionData();
      response["aa"] = activeActionData;
      System.Collections.Generic.Dictionary<int, LitJson.JsonData> available = SOfferCatalog.getAvailable(activeActionData);
      // Offers are added under "of" only when some are available, keyed by their integer id as a
      // string, e.g. 12 becomes "12".
      if (available != null && available.Count > 0)
      {
        LitJson.JsonData offers = new LitJson.JsonData();
        offers.SetJsonType(LitJson.JsonType.Object);
        foreach (global::System.Collections.Generic.KeyValuePair<int, LitJson.JsonData> keyValuePair in available)
          offers[keyValuePair.Key.ToString()] = keyValuePair.Value;
        response["of"] = offers;
      }
      LitJson.JsonData wrapper = new LitJson.JsonData();
      wrapper.SetJsonType(LitJson.JsonType.Object);
      wrapper["response"] = response;
      wrapper["status"] = "1";
      // Lottery tokens from f are added after the reply is built, so the reply does not show them.
      if (f != 0)
        LocalServer.instance.user.addLotteryTokens(f);
      this._onComplete(externalLib.Json.ToJson(wrapper, false, false), this._request);
    }

    public void buyBlockPostAction(int i)
    {
      new SLevelLocation().blockPost(i);
      LocalServer.instance.user.save();
      this._onComplete(externalLib.Json.ToJson(new WrapperResponse()
      {
        response = new OkResponce()
      }, false, false), this._request);
    }
  }
}
