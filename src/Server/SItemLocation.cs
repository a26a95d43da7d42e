using System.Collections.Generic;

namespace Server
{
  public class SItemLocation
  {
    private const string FIELD_VIP_boost_discount = "e";

    public SItemLocation()
    {
    }

    /// <summary>
    /// Keeps only the most recently opened id; opening an id already in the list changes nothing.
    /// </summary>
    public void open(string id)
    {
      SItem sitem = new SItem();
      object data = sitem.getOpenItems();
      // Reading the stored object back through JSON gives JsonData whatever form it was cached in.
      LitJson.JsonData source = externalLib.Json.ToObject(externalLib.Json.ToJson(data, false, false));
      List<string> stringList = new List<string>();
      if (source != null && source.Count > 0)
      {
        foreach (string str in (System.Collections.IEnumerable) source)
          stringList.Add(str);
      }
      if (stringList.Contains(id))
        return;
      stringList.Clear();
      stringList.Add(id);
      sitem.setOpenItems((object) externalLib.Json.ToObject(externalLib.Json.ToJson((object) stringList, false, false)));
      sitem.save();
    }

    /// <summary>
    /// Charges gold and/or money from the item's XML and adds the item to the inventory only when
    /// use is 0; energy, unlock and key purchases force use to 1.
    /// </summary>
    public void buy(string itemId, int use)
    {
      System.Xml.XmlNode node = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["items"], (global::System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId)) ?? utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["ingameItems"], (global::System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId));
      int valueIfNotExists1 = -1;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "gold"))
        valueIfNotExists1 = utils.XmlDataAdapter.attrAsInt(node, "gold", true);
      double valueIfNotExists2 = -1.0;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "money"))
        valueIfNotExists2 = utils.XmlDataAdapter.attrAsDouble(node, "money");
      int num = -1;
      if (utils.XmlDataAdapter.hasOwnProperty(node, "count"))
        num = utils.XmlDataAdapter.attrAsInt(node, "count", true);
      if (valueIfNotExists1 != -1)
      {
        LocalServer.instance.user.decGold(valueIfNotExists1);
      }
      if (valueIfNotExists2 != -1.0)
      {
        switch (itemId)
        {
          case "999":
            LocalServer.instance.user.updateEnergy();
            int energy = LocalServer.instance.user.getEnergy();
            int maxEnergy = LocalServer.instance.user.getMaxEnergy();
            if (energy < maxEnergy)
            {
              int num2 = maxEnergy - energy;
              // The energy price is per missing point: 3 missing points at 1.5 cost round(4.5)
              // units of money; at full energy nothing is charged.
              int num3 = SUtils.round((double) num2 * valueIfNotExists2);
              LocalServer.instance.user.decMoney(num3);
              LocalServer.instance.user.setEnergy(maxEnergy);
            }
            use = 1;
            break;
          case "1000":
            SUnlockLocation sunlockLocation = new SUnlockLocation();
            int count = 1;
            sunlockLocation.take((long) count);
            LocalServer.instance.user.decMoney((int) valueIfNotExists2);
            use = 1;
            break;
          case "900":
            LocalServer.instance.user.addKeys(num);
            LocalServer.instance.user.decMoney((int) valueIfNotExists2);
            use = 1;
            break;
          default:
            bool flag = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["ingameItems"], (global::System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsString(x, "id") == itemId)) != null;
            // The VIP discount is a percentage and applies only to ingame items: 20 off a price of
            // 50 gives round(50*0.8)=40.
            if (flag && LocalServer.instance.user.vipIsActive())
            {
              long num2 = utils.JsonDataAdapter.toLong(LocalServer.instance.user.getVIPfield("e"));
              float num3 = (float) (100L - num2) / 100f;
              float num4 = UnityEngine.Mathf.Round((float) (int) valueIfNotExists2 * num3);
              // A discount that rounds to 0 leaves the full price in place.
              if ((double) num4 > 0.0)
                valueIfNotExists2 = (double) (int) num4;
            }
            LocalServer.instance.user.decMoney((int) valueIfNotExists2);
            break;
        }
      }
      if (use != 0)
        return;
      SItem sitem = new SItem();
      sitem.addItem(itemId, -1);
      sitem.save();
    }
  }
}
