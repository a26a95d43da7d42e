/*
 * Carries out item purchases and item opening on local data. buy charges the price found in the
 * game XML, handling energy, position unlocks and keys on their own paths. It grants the item
 * unless the caller marks it as used. open records the last opened item through SItem's open item
 * list.
 */
using System.Collections.Generic;

namespace Server
{
  public class SItemLocation
  {
    private const string FIELD_VIP_boost_discount = "e";

    public SItemLocation()
    {
    }

    public void open(string id)
    {
      SItem sitem = new SItem();
      object data = sitem.getOpenItems();
      // A round trip through JSON turns the stored object into JsonData whose entries can be read
      // as ids.
      LitJson.JsonData openItems = externalLib.Json.ToObject(externalLib.Json.ToJson(data, false, false));
      List<string> openIds = new List<string>();
      if (openItems != null && openItems.Count > 0)
      {
        foreach (string openId in openItems)
          openIds.Add(openId);
      }
      // An id already present leaves storage untouched; otherwise the list is replaced, so only
      // the newest id is kept: opening "8" over ["5"] stores ["8"].
      if (openIds.Contains(id))
        return;
      openIds.Clear();
      openIds.Add(id);
      sitem.setOpenItems(externalLib.Json.ToObject(externalLib.Json.ToJson(openIds, false, false)));
      sitem.save();
    }

    public void buy(string itemId, int use)
    {
      // Prices and count stay -1 when the node lacks that attribute, and each step below applies
      // only when its value was found.
      System.Xml.XmlNode node = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["items"], x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId) ?? utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["ingameItems"], x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId);
      int goldPrice = -1;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "gold"))
        goldPrice = utils.XmlDataAdapter.attrAsInt(node, "gold", true);
      double moneyPrice = -1.0;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "money"))
        moneyPrice = utils.XmlDataAdapter.attrAsDouble(node, "money");
      int count = -1;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "count"))
        count = utils.XmlDataAdapter.attrAsInt(node, "count", true);
      if (goldPrice != -1)
      {
        LocalServer.instance.user.decGold(goldPrice);
      }
      if (moneyPrice != -1.0)
      {
        switch (itemId)
        {
          case SItem.ITEM_ENERGY:
            LocalServer.instance.user.updateEnergy();
            int energy = LocalServer.instance.user.getEnergy();
            int maxEnergy = LocalServer.instance.user.getMaxEnergy();
            // Energy is refilled to the maximum and charged per missing point: 3 of 10 at price 2
            // costs round(7 * 2) = 14 money, and at full energy nothing is charged.
            if (energy < maxEnergy)
            {
              int missingEnergy = maxEnergy - energy;
              int energyCost = SUtils.round((double) missingEnergy * moneyPrice);
              LocalServer.instance.user.decMoney(energyCost);
              LocalServer.instance.user.setEnergy(maxEnergy);
            }
            // Setting use to 1 keeps these special ids out of the inventory grant below.
            use = 1;
            break;
          case SItem.ITEM_UNLOCK_POSITION:
            new SUnlockLocation().take(1);
            LocalServer.instance.user.decMoney((int) moneyPrice);
            use = 1;
            break;
          case SItem.ITEM_KEYS:
            LocalServer.instance.user.addKeys(count);
            LocalServer.instance.user.decMoney((int) moneyPrice);
            use = 1;
            break;
          default:
            bool isIngameItem = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["ingameItems"], x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId) != null;
            if (isIngameItem && LocalServer.instance.user.vipIsActive())
            {
              // The VIP discount is a percentage: price 40 with discount 25 gives a factor of 0.75
              // and a price of 30; a result of 0 or less keeps the full price.
              long discount = utils.JsonDataAdapter.toLong(LocalServer.instance.user.getVIPfield(FIELD_VIP_boost_discount));
              float priceFactor = (float) (100L - discount) / 100f;
              float discountedPrice = UnityEngine.Mathf.Round((float) (int) moneyPrice * priceFactor);
              if ((double) discountedPrice > 0.0)
                moneyPrice = (double) (int) discountedPrice;
            }
            LocalServer.instance.user.decMoney((int) moneyPrice);
            break;
        }
      }
      // With use 0, the item is granted at its default size from the XML, gold-only purchases
      // included.
      if (use != 0)
        return;
      SItem sitem = new SItem();
      sitem.addItem(itemId, -1);
      sitem.save();
    }
  }
}
