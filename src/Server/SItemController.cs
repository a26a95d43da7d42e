/*
 * Handles item requests offline: each action applies the change locally, then passes a fixed OK
 * response and the original request to the callback.
 */
using System;
using Engine.Net;

namespace Server
{
  public class SItemController : IHaveResponse
  {
    private global::System.Action<object, URLRequest> _onComplete;
    private URLRequest _request;
    private System.Collections.Generic.Dictionary<string, object> pairs;

    public SItemController(URLRequest request, global::System.Action<object, URLRequest> callback)
    {
      this._onComplete = callback;
      this._request = request;
    }

    public void buyItemAction(string i, int u)
    {
      new SItemLocation().buy(i, u);
      // The user is saved after buying because buy changes user balances such as gold, money,
      // energy and keys.
      LocalServer.instance.user.save();
      this._onComplete(this.createResponse(), this._request);
    }

    public void useItemAction(int i)
    {
      SItem sitem = new SItem();
      sitem.useItem(i);
      sitem.save();
      this._onComplete(this.createResponse(), this._request);
    }

    public void openAction(string i)
    {
      new SItemLocation().open(i);
      this._onComplete(this.createResponse(), this._request);
    }

    public string createResponse()
    {
      return LitJson.JsonMapper.ToJson(new WrapperResponse()
      {
        response = new OkResponce()
      });
    }
  }
}
