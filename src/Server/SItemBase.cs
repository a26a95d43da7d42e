/*
 * Shared base for item state: it keeps the inventory and the open item list in
 * LocalServer.instance.properties, fills each entry on first read, and pushes open item changes to
 * local data under the "p" section.
 */
namespace Server
{
  public class SItemBase : ISItem
  {
    /// <summary>
    /// Short JSON keys used in stored data; KEY_ITEMS names the inventory object and KEY_HELPS_CNT
    /// each item's count.
    /// </summary>
    protected static string KEY_ITEMS = "i";
    protected static string KEY_ASKED_ITEMS = "a";
    protected static string KEY_REQUESTED_ITEMS = "b";
    protected static string KEY_HELPS_CNT = "c";
    protected static string KEY_SENT_HELPS_CNT = "d";
    protected static string KEY_OPEN_ITEMS = "e";
    protected System.Collections.Generic.Dictionary<string, object> pairs;

    public SItemBase()
    {
    }

    public LitJson.JsonData getItemsBase()
    {
      object obj;
      // The first read seeds the cache with LocalServer.instance.items; later reads return the
      // same cached JsonData object, so callers edit shared state.
      if (!LocalServer.instance.properties.TryGetValue(SItemBase.KEY_ITEMS, out obj))
        LocalServer.instance.properties[SItemBase.KEY_ITEMS] = LocalServer.instance.items;
      return (LitJson.JsonData) LocalServer.instance.properties[SItemBase.KEY_ITEMS];
    }

    public void setOpenItems(object items)
    {
      LocalServer.instance.properties["p_" + SItemBase.KEY_OPEN_ITEMS] = items;
      this.pairs = new System.Collections.Generic.Dictionary<string, object>();
      this.pairs.Add(SItemBase.KEY_OPEN_ITEMS, items);
      LocalDataManager.asyncDataUpdate("p", SItemBase.KEY_OPEN_ITEMS, this.pairs);
    }

    public object getOpenItems()
    {
      object obj;
      // Cached under "p_e" and seeded from the progress object's "e" field, or null when it has
      // none.
      if (!LocalServer.instance.properties.TryGetValue("p_" + SItemBase.KEY_OPEN_ITEMS, out obj))
        LocalServer.instance.properties["p_" + SItemBase.KEY_OPEN_ITEMS] = !utils.JsonDataAdapter.hasOwnProperty(LocalServer.instance.progress.progressObject, SItemBase.KEY_OPEN_ITEMS) ? null : LocalServer.instance.progress.progressObject[SItemBase.KEY_OPEN_ITEMS];
      return LocalServer.instance.properties["p_" + SItemBase.KEY_OPEN_ITEMS];
    }

    public virtual void useItems(string idsList)
    {
    }
  }
}
