namespace Server
{
  /// <summary>
  /// Grants the daily login reward for the current streak day from the "daily" group that matches
  /// the player's progress, and keeps the offline streak state in step.
  /// </summary>
  public class SDailyLocation
  {
    public SDailyLocation()
    {
    }

    public void giveBonus()
    {
      string str = LocalDataManager.getPrefsData("AI_KEY");
      LitJson.JsonData jsonData = externalLib.Json.ToObject(str)["response"];
      // The streak day is the one the window shows, from the cached login response under
      // "da"/"d"; offline the local authorize puts it there (openBonus).
      int day = (int) jsonData["da"]["d"];
      System.Collections.Generic.List<System.Xml.XmlNode> childrenOfType1 = utils.XmlDataAdapter.getChildrenOfType(utils.XmlDataAdapter.findChild(Server.LocalServer.instance.gameXML["daily"], (System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == this.getDailyLocationId())), "day");
      // If no "day" node matches, xmlNode is null and the attribute reads below act on null.
      System.Xml.XmlNode xmlNode = childrenOfType1.Find((System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == day));
      string itemId = string.Empty;
      int itemCount = 0;
      itemId = utils.XmlDataAdapter.attrAsString(xmlNode, "item");
      itemCount = utils.XmlDataAdapter.attrAsInt(xmlNode, "count", false);
      switch (itemId)
      {
        case "gold":
          LocalServer.instance.user.addGold(itemCount);
          break;
        case "money":
          LocalServer.instance.user.addMoney(itemCount);
          break;
        // "900" and "999" are the SItem.ITEM_KEYS and SItem.ITEM_ENERGY ids, which go to user
        // counters instead of the inventory.
        case "900":
          LocalServer.instance.user.addKeys(itemCount);
          break;
        case "999":
          LocalServer.instance.user.addEnergy(itemCount);
          break;
        default:
          SItem sitem = new SItem();
          sitem.addItem(itemId, itemCount);
          sitem.save();
          break;
      }
      // Only the offline path records the counter, the received flag and the receive time;
      // logged-in state is left as it is.
      if (!global::app.Game.instance.isLoggedIn)
      {
        LocalServer.instance.user.setDailyCounter(this.getDailyCounter());
        LocalServer.instance.user.setDailyReceive(1);
        LocalServer.instance.user.setDailyReceiveDate(LocalServer.instance.unixTime);
      }
    }

    /// <summary>
    /// The local authorize's part offline: after checkBonus, a day not yet received is put in
    /// "da" ({"d":day}) once the streak has begun (counter above 0).
    /// </summary>
    public void openBonus()
    {
      this.checkBonus();
      int counter = this.getDailyCounter();
      LocalServer.instance.user.save();
      if (LocalServer.instance.user.getDailyReceive() == 0 && counter > 0)
      {
        // The day due is one behind the counter; a counter of 1 still rewards day 1.
        LitJson.JsonData da = new LitJson.JsonData();
        da["d"] = counter <= 1 ? 1 : counter - 1;
        LocalDataManager.asyncDataUpdate(string.Empty, "da", new System.Collections.Generic.Dictionary<string, object> { { "da", da } });
      }
    }

    /// <summary>
    /// Picks the daily group whose levelStart..levelEnd range holds the last passed level, both
    /// ends inclusive.
    /// </summary>
    public int getDailyLocationId()
    {
      int lastPassLevel = LocalServer.instance.progress.getLastLevel();
      System.Xml.XmlNode node1 = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["locations"], (System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == lastPassLevel));
      System.Xml.XmlNode node2 = LocalServer.instance.gameXML["daily"];
      System.Collections.Generic.List<System.Xml.XmlNode> childrenOfType = utils.XmlDataAdapter.getChildrenOfType(node2, "group");
      // With no "locations" entry for the last level, falls back to the highest id among all
      // children of "daily"; -1 if there are none.
      if (node1 == null)
      {
        int maxId = -1;
        System.Action<System.Xml.XmlNode> onChildExecute = (System.Action<System.Xml.XmlNode>) (x =>
        {
          int val;
          if ((val = utils.XmlDataAdapter.attrAsInt(x, "id", false)) > maxId)
            maxId = val;
        });
        utils.XmlDataAdapter.foreachChild(node2, onChildExecute, (global::System.Predicate<System.Xml.XmlNode>) null);
        return maxId;
      }
      foreach (System.Xml.XmlNode xmlNode in childrenOfType)
      {
        int num1 = utils.XmlDataAdapter.attrAsInt(xmlNode, "levelStart", false);
        int num2 = utils.XmlDataAdapter.attrAsInt(xmlNode, "levelEnd", false);
        if (lastPassLevel >= num1 && lastPassLevel <= num2)
          return utils.XmlDataAdapter.attrAsInt(xmlNode, "id", false);
      }
      // -1 means no group range holds the level, so callers find no group and no days.
      return -1;
    }

    /// <summary>
    /// Returns the streak counter after time has passed, without saving it.
    /// </summary>
    public int getDailyCounter()
    {
      System.Collections.Generic.List<System.Xml.XmlNode> childrenOfType = utils.XmlDataAdapter.getChildrenOfType(utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["daily"], (System.Predicate<System.Xml.XmlNode>) (x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == this.getDailyLocationId())), "day");
      int lastDailyReceiveDate = this.getLastDailyReceiveDate();
      // A group with no "day" nodes is treated as a cycle of 5 days.
      int num = childrenOfType.Count == 0 ? 5 : childrenOfType.Count;
      int dailyCounter = LocalServer.instance.user.getDailyCounter();
      // Whole days since the last receive, using integer division: 47 hours gives 1, 23 hours
      // gives 0.
      int num1 = (LocalServer.instance.unixTime - lastDailyReceiveDate) / 3600 / 24;
      // One day later, or the same day with a counter of 1, moves the streak on; with 5 days, a
      // counter of 5 becomes 6 and wraps to 1.
      if (num1 == 1 || num1 == 0 && dailyCounter == 1)
      {
        ++dailyCounter;
        if (dailyCounter >= num + 1)
          dailyCounter = 1;
      }
      else if (num1 > 1)
        dailyCounter = 1;
      return dailyCounter;
    }

    public int getLastDailyReceiveDate()
    {
      int dailyReceiveDate = LocalServer.instance.user.getDailyReceiveDate();
      // Zero means never received; the current time is stored so the first gap counts as 0 days.
      if (dailyReceiveDate == 0)
      {
        dailyReceiveDate = LocalServer.instance.unixTime;
        LocalServer.instance.user.setDailyReceiveDate(dailyReceiveDate);
      }
      return dailyReceiveDate;
    }

    /// <summary>
    /// Resets the received flag once a day has passed, and starts the counter at 1 during the
    /// player's first day.
    /// </summary>
    public void checkBonus()
    {
      int num1 = LocalServer.instance.unixTime;
      int unixTime = LocalServer.instance.unixTime;
      int lastDailyReceiveDate = this.getLastDailyReceiveDate();
      // With no install time stored, the install time is taken as now, which counts as the first
      // day.
      if (UnityEngine.PlayerPrefs.HasKey(AppConstants.INSTALL_TIME))
        num1 = UnityEngine.PlayerPrefs.GetInt(AppConstants.INSTALL_TIME);
      int num2 = (unixTime - num1) / 3600 / 24;
      if (num2 < 1)
      {
        if (LocalServer.instance.user.getDailyReceive() == 1)
        {
          LocalServer.instance.user.setDailyCounter(1);
        }
        else
        {
          int lastLevel = LocalServer.instance.progress.getLastLevel();
          // On the first day, an unreceived bonus starts the counter at 1 only once the last level
          // is 4 or more.
          if (lastLevel >= 4)
          {
            LocalServer.instance.user.setDailyCounter(1);
            LocalServer.instance.user.setDailyReceive(0);
          }
        }
      }
      // Same day as the last receive, so the received flag stays set.
      if ((unixTime - lastDailyReceiveDate) / 3600 / 24 == 0)
        return;
      LocalServer.instance.user.setDailyReceive(0);
    }
  }
}
