/*
 * Keeps the player's inventory as a JSON object mapping item id to an entry whose count sits under
 * the "c" key. Each change reads the inventory through getItems, which drops the deprecated id
 * 200. It edits that object and writes it back with setItems, which updates the properties cache,
 * queues an async update and logs the resource. Spending goes through changeItemCnt, where
 * canIchangeItemsCnt can block some boosts at low levels; granting goes through addItem, which
 * sizes the grant from the game XML.
 */
using System.Linq;
using utils;

namespace Server
{
  public class SItem : SItemBase
  {
    /// <summary>
    /// Inventory keys are strings, so these numeric ids are matched through ToString, e.g. BOOST_5
    /// matches "7".
    /// </summary>
    public const int BOOST_204 = 204;
    public const int BOOST_202 = 202;
    public const int BOOST_200 = 200;
    protected const int BOOST_1 = 1;
    protected const int BOOST_4 = 2;
    protected const int BOOST_5 = 7;
    public const string ITEM_KEYS = "900";
    public const string ITEM_ENERGY = "999";
    public const string ITEM_UNLOCK_POSITION = "1000";
    public const string ITEM_PRODUCTS_REQUEST = "998";

    public SItem()
    {
    }

    public override void useItems(string idsList)
    {
      if (string.IsNullOrEmpty(idsList))
        return;
      string[] array = idsList.Split(',');
      if (array.Length <= 0)
        return;
      // Duplicates are dropped, so each listed id is spent at most once per call: "1,1,7" spends
      // one "1" and one "7".
      array = global::System.Linq.Enumerable.ToArray<string>(global::System.Linq.Enumerable.Distinct<string>(array));
      // Reads the inventory once, changes every id in that one object, then writes it back with a
      // single setItems.
      LitJson.JsonData items = this.getItems();
      foreach (string itemId in array)
        this.changeItemCnt(items, itemId);
      this.setItems(items);
    }

    public void setItems(LitJson.JsonData items)
    {
      // Later getItemsBase calls return this object from the properties cache.
      LocalServer.instance.properties[SItemBase.KEY_ITEMS] = items;
      this.pairs = new System.Collections.Generic.Dictionary<string, object>();
      this.pairs.Add(SItemBase.KEY_ITEMS, items);
      LocalDataManager.asyncDataUpdate(string.Empty, SItemBase.KEY_ITEMS, this.pairs);
      LocalDataManager.logResource(items, LocalDataManager.ResourseType.ITEMS, LocalDataManager.OperationType.SET);
    }

    private void changeItemCnt(LitJson.JsonData items, string itemId)
    {
      // Blocked boosts are left untouched without a warning; only a missing entry is logged.
      if (!SItem.canIchangeItemsCnt(itemId))
        return;
      if (!JsonDataAdapter.hasOwnProperty(items, itemId))
      {
        UnityEngine.Debug.LogWarningFormat("LocalServer :: useItems {0} can't find!", itemId);
      }
      else
      {
        // Decrements the count and deletes the entry once it reaches 0 or less: 3 becomes 2 and
        // stays, 1 becomes 0 and the id is removed.
        int count = (int) items[itemId][SItemBase.KEY_HELPS_CNT] - 1;
        items[itemId][SItemBase.KEY_HELPS_CNT] = (LitJson.JsonData) count;
        if ((int) items[itemId][SItemBase.KEY_HELPS_CNT] > 0)
          return;
        SUtils.unset(items, new string[1]{ itemId });
      }
    }

    /// <summary>
    /// Boost ids "1", "2", "7" and "202" can only be spent once the last level is 14 or more, and
    /// "204" cannot be spent while the last level is exactly 7; any other id is allowed.
    /// </summary>
    public static bool canIchangeItemsCnt(string itemId)
    {
      int lastLevel = LocalServer.instance.progress.getLastLevel();
      string[] itemsAfterLevel13 = new string[4]{ SItem.BOOST_1.ToString(), SItem.BOOST_4.ToString(), SItem.BOOST_5.ToString(), SItem.BOOST_202.ToString() };
      string[] itemsNotAtLevel7 = new string[1]{ SItem.BOOST_204.ToString() };
      return (!itemsAfterLevel13.Contains<string>(itemId) || 13 < lastLevel) && (!itemsNotAtLevel7.Contains<string>(itemId) || lastLevel != 7);
    }

    public LitJson.JsonData getItems()
    {
      string[] deprecateItems = this.getDeprecateItems();
      LitJson.JsonData itemsBase = this.getItemsBase();
      SUtils.unset(itemsBase, deprecateItems);
      LocalDataManager.logResource(itemsBase, LocalDataManager.ResourseType.ITEMS, LocalDataManager.OperationType.GET);
      return itemsBase;
    }

    public string[] getDeprecateItems()
    {
      return new string[1]{ SItem.BOOST_200.ToString() };
    }

    public void addItem(string itemId, int count = -1)
    {
      // int.Parse throws FormatException on a non-numeric id; the id is looked up among regular
      // items first, then in-game items, and an id found in neither is ignored.
      int numericId = int.Parse(itemId);
      System.Xml.XmlNode xmlNode = LocalServer.instance.gameXML.getItem(numericId) ?? LocalServer.instance.gameXML.getIngameItem(numericId);
      int isTechnic = -1;
      if (xmlNode == null)
        return;
      if (XmlDataAdapter.hasOwnProperty(xmlNode, "isTechnic"))
        isTechnic = XmlDataAdapter.attrAsInt(xmlNode, "isTechnic", true);
      int defaultCount = -1;
      if (XmlDataAdapter.hasOwnProperty(xmlNode, "pack"))
        defaultCount = XmlDataAdapter.attrAsInt(xmlNode, "pack", true);
      else if (XmlDataAdapter.hasOwnProperty(xmlNode, "count"))
        defaultCount = XmlDataAdapter.attrAsInt(xmlNode, "count", true);
      // Grant size: technic items count 1; otherwise an explicit count wins, then the XML "pack",
      // then "count", then 1. With count -1 and pack 5, the grant is 5.
      if (isTechnic != -1)
        count = 1;
      else if (count == -1)
        count = defaultCount != -1 ? defaultCount : 1;
      LitJson.JsonData items = this.getItems();
      // An absent or zero entry is set to the grant. An existing positive entry is increased,
      // except for technic items, which keep their count although the grant is still logged.
      if (!JsonDataAdapter.hasOwnProperty(items, itemId) || JsonDataAdapter.hasOwnProperty(items, itemId) && (int) items[itemId][SItemBase.KEY_HELPS_CNT] == 0)
      {
        if (JsonDataAdapter.hasOwnProperty(items, itemId))
          items[itemId][SItemBase.KEY_HELPS_CNT] = (LitJson.JsonData) count;
        else
          items[itemId] = new LitJson.JsonData()
          {
            [SItemBase.KEY_HELPS_CNT] = (LitJson.JsonData) count
          };
      }
      else if (!XmlDataAdapter.hasOwnProperty(xmlNode, "isTechnic"))
        items[itemId][SItemBase.KEY_HELPS_CNT] = (LitJson.JsonData) ((int) items[itemId][SItemBase.KEY_HELPS_CNT] + count);
      LocalDataManager.logResource(new System.Collections.Generic.Dictionary<string, int>()
      {
        [itemId] = count
      }, LocalDataManager.ResourseType.ITEMS, LocalDataManager.OperationType.ADD);
      this.setItems(items);
    }

    public void useItem(int itemId)
    {
      // Writes the inventory back and logs the use even when the id was blocked or missing and
      // nothing changed.
      LitJson.JsonData items = this.getItems();
      this.changeItemCnt(items, itemId.ToString());
      LocalDataManager.logResource(itemId, LocalDataManager.ResourseType.ITEMS, LocalDataManager.OperationType.USE);
      this.setItems(items);
    }

    public void save()
    {
    }
  }
}
