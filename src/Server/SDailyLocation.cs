/*
 * Runs the offline daily login bonus. checkBonus and getDailyCounter work out the streak day from
 * user fields and whole elapsed days. openBonus publishes the due day under "da", and giveBonus
 * later reads that day back from the cached login response and grants its reward. Rewards and
 * cycle lengths come from the "daily" section of the game XML, with the group chosen by
 * getDailyLocationId from the last level reached. The received flag, counter and receive date all
 * live on LocalServer.instance.user, so checkBonus must run before the counter is read for a new
 * day to clear the flag.
 */
namespace Server
{
  public class SDailyLocation
  {
    public SDailyLocation()
    {
    }

    public void giveBonus()
    {
      LitJson.JsonData response = externalLib.Json.ToObject(LocalDataManager.getPrefsData("AI_KEY"))["response"];
      // The streak day is the one the window shows, from the cached login response under
      // "da"/"d"; offline the local authorize puts it there (openBonus).
      int day = (int) response["da"]["d"];
      // Day nodes of the daily group chosen for the player's current level range; the streak day
      // read above is matched against their "id" attributes.
      System.Collections.Generic.List<System.Xml.XmlNode> days = utils.XmlDataAdapter.getChildrenOfType(utils.XmlDataAdapter.findChild(Server.LocalServer.instance.gameXML["daily"], x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == this.getDailyLocationId()), "day");
      // If no "day" node matches, dayNode is null and the attribute reads below act on null.
      System.Xml.XmlNode dayNode = days.Find(x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == day);
      string itemId = string.Empty;
      int itemCount = 0;
      itemId = utils.XmlDataAdapter.attrAsString(dayNode, "item");
      itemCount = utils.XmlDataAdapter.attrAsInt(dayNode, "count", false);
      // Currency ids go straight to the user's balances; any other id is treated as an inventory
      // item and granted through SItem.addItem with the count from the XML.
      switch (itemId)
      {
        case "gold":
          LocalServer.instance.user.addGold(itemCount);
          break;
        case "money":
          LocalServer.instance.user.addMoney(itemCount);
          break;
        case SItem.ITEM_KEYS:
          LocalServer.instance.user.addKeys(itemCount);
          break;
        case SItem.ITEM_ENERGY:
          LocalServer.instance.user.addEnergy(itemCount);
          break;
        default:
          SItem sitem = new SItem();
          sitem.addItem(itemId, itemCount);
          sitem.save();
          break;
      }
      // Offline, the streak is recorded locally; getDailyCounter runs before the date is
      // overwritten, so it still measures days from the previous receipt and not from now.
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
    /// Picks the daily group id for the player: when the last level has an entry in "locations",
    /// the first "group" whose levelStart..levelEnd range holds that level wins, both ends
    /// inclusive; level 12 with a 10 to 20 group returns that group's id, and with no matching
    /// group the result is -1.
    /// </summary>
    public int getDailyLocationId()
    {
      int lastPassLevel = LocalServer.instance.progress.getLastLevel();
      System.Xml.XmlNode location = utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["locations"], x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == lastPassLevel);
      System.Xml.XmlNode daily = LocalServer.instance.gameXML["daily"];
      System.Collections.Generic.List<System.Xml.XmlNode> groups = utils.XmlDataAdapter.getChildrenOfType(daily, "group");
      // With no location entry for the level, falls back to the largest "id" among all children of
      // "daily", or -1 if there are none.
      if (location == null)
      {
        int maxId = -1;
        System.Action<System.Xml.XmlNode> onChildExecute = x =>
        {
          int id;
          if ((id = utils.XmlDataAdapter.attrAsInt(x, "id", false)) > maxId)
            maxId = id;
        };
        utils.XmlDataAdapter.foreachChild(daily, onChildExecute, (global::System.Predicate<System.Xml.XmlNode>) null);
        return maxId;
      }
      foreach (System.Xml.XmlNode group in groups)
      {
        int levelStart = utils.XmlDataAdapter.attrAsInt(group, "levelStart", false);
        int levelEnd = utils.XmlDataAdapter.attrAsInt(group, "levelEnd", false);
        if (lastPassLevel >= levelStart && lastPassLevel <= levelEnd)
          return utils.XmlDataAdapter.attrAsInt(group, "id", false);
      }
      return -1;
    }

    /// <summary>
    /// Advances the stored counter by the whole days elapsed since the last receipt and wraps it at
    /// the cycle length, which is the number of day nodes in the group or 5 when there are none; it
    /// only computes, and callers store the result.
    /// </summary>
    public int getDailyCounter()
    {
      System.Collections.Generic.List<System.Xml.XmlNode> days = utils.XmlDataAdapter.getChildrenOfType(utils.XmlDataAdapter.findChild(LocalServer.instance.gameXML["daily"], x => utils.XmlDataAdapter.attrAsInt(x, "id", false) == this.getDailyLocationId()), "day");
      int lastDailyReceiveDate = this.getLastDailyReceiveDate();
      int cycleDays = days.Count == 0 ? 5 : days.Count;
      int dailyCounter = LocalServer.instance.user.getDailyCounter();
      // Integer division floors to whole days: 47 hours since the last receipt counts as 1.
      int daysSinceLastReceive = (LocalServer.instance.unixTime - lastDailyReceiveDate) / 3600 / 24;
      // Since && binds tighter than ||, this reads as one day later, or same day while on day 1;
      // either moves the counter on, wrapping past the cycle: with 5 days, 3 becomes 4 and 5
      // becomes 6, then 1. Two or more days reset the streak to 1; otherwise the counter is kept.
      if (daysSinceLastReceive == 1 || daysSinceLastReceive == 0 && dailyCounter == 1)
      {
        ++dailyCounter;
        if (dailyCounter >= cycleDays + 1)
          dailyCounter = 1;
      }
      else if (daysSinceLastReceive > 1)
        dailyCounter = 1;
      return dailyCounter;
    }

    /// <summary>
    /// An unset date (0) is replaced by now and stored, so a first check sees zero elapsed days and
    /// not the whole time since the Unix epoch.
    /// </summary>
    public int getLastDailyReceiveDate()
    {
      int dailyReceiveDate = LocalServer.instance.user.getDailyReceiveDate();
      if (dailyReceiveDate == 0)
      {
        dailyReceiveDate = LocalServer.instance.unixTime;
        LocalServer.instance.user.setDailyReceiveDate(dailyReceiveDate);
      }
      return dailyReceiveDate;
    }

    /// <summary>
    /// Resets streak state before the counter is read. Within the first day after install, the
    /// counter goes back to 1; this also happens whenever no install time is stored, since it then
    /// defaults to now. A player not yet rewarded who has reached level 4 also gets the received
    /// flag cleared. Past that, the flag is cleared once a whole day has passed since the last
    /// receipt, which lets openBonus offer a new bonus.
    /// </summary>
    public void checkBonus()
    {
      int installTime = LocalServer.instance.unixTime;
      int unixTime = LocalServer.instance.unixTime;
      int lastDailyReceiveDate = this.getLastDailyReceiveDate();
      if (UnityEngine.PlayerPrefs.HasKey(AppConstants.INSTALL_TIME))
        installTime = UnityEngine.PlayerPrefs.GetInt(AppConstants.INSTALL_TIME);
      int daysSinceInstall = (unixTime - installTime) / 3600 / 24;
      if (daysSinceInstall < 1)
      {
        if (LocalServer.instance.user.getDailyReceive() == 1)
        {
          LocalServer.instance.user.setDailyCounter(1);
        }
        else
        {
          int lastLevel = LocalServer.instance.progress.getLastLevel();
          if (lastLevel >= 4)
          {
            LocalServer.instance.user.setDailyCounter(1);
            LocalServer.instance.user.setDailyReceive(0);
          }
        }
      }
      if ((unixTime - lastDailyReceiveDate) / 3600 / 24 == 0)
        return;
      LocalServer.instance.user.setDailyReceive(0);
    }
  }
}
