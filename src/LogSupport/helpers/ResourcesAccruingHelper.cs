/*
 * Applies resource changes from a server response to the user. It reads optional keys under the
 * "d" object and, for each key present, updates both the in-game user model and the local server's
 * user record, so the two copies change together. Gold, money, keys, energy and unlimited-energy
 * time are added, and item counts under "i" are added per item id. Max energy and the tournament
 * counter are assigned on the game user, while the local server receives them through its own
 * calls.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Server;
using UnityEngine;
using utils;

namespace LogSupport.helpers
{
  public static class ResourcesAccruingHelper
  {
    /// <summary>
    /// Expects data shaped as {"d": {...}}; without "d" nothing changes and only a warning is
    /// logged. Values are read with int.Parse on their string form, so a non-numeric value throws
    /// and the remaining keys are not applied.
    /// </summary>
    public static void updateUserResources(JsonData data)
    {
      if (JsonDataAdapter.hasOwnProperty(data, "d"))
      {
        JsonData responseData = data["d"];
        if (JsonDataAdapter.hasOwnProperty(responseData, "g"))
        {
          int gold = int.Parse(responseData["g"].ToString());
          app.Game.instance.user.gold += gold;
          LocalServer.instance.user.addGold(gold);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "m"))
        {
          int money = int.Parse(responseData["m"].ToString());
          app.Game.instance.user.money += money;
          LocalServer.instance.user.addMoney(money);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "k"))
        {
          int keys = int.Parse(responseData["k"].ToString());
          app.Game.instance.user.starKeys += keys;
          LocalServer.instance.user.addKeys(keys);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "e"))
        {
          int energy = int.Parse(responseData["e"].ToString());
          app.Game.instance.user.energy += energy;
          LocalServer.instance.user.addEnergy(energy);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "ie"))
        {
          int inf = int.Parse(responseData["ie"].ToString());
          app.Game.instance.user.unlimitedEnergyTime += inf;
          LocalServer.instance.user.addInfinityEnegryTime(inf);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "me"))
        {
          int maxEnergy = int.Parse(responseData["me"].ToString());
          // Max energy replaces the old value instead of adding to it.
          app.Game.instance.user.maxEnergy = maxEnergy;
          LocalServer.instance.user.setMaxEnergy(maxEnergy);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "tr"))
        {
          int tournament = int.Parse(responseData["tr"].ToString());
          // The game user's tournament counter is overwritten with the value, while the local
          // server gets it through addTournamentResource.
          app.Game.instance.user.tournamentGameCounter = tournament;
          LocalServer.instance.user.addTournamentResource(tournament);
        }

        if (JsonDataAdapter.hasOwnProperty(responseData, "i"))
        {
          SItem item = new SItem();
          JsonData items = responseData["i"];
          // Items arrive as an object keyed by item id strings, each entry holding its quantity in
          // "c"; e.g. {"i": {"205": {"c": 2}}} adds 2 to the user's item 205.
          ICollection keys = ((IDictionary) items).Keys;

          foreach (string key in keys)
          {
            JsonData it = items[key];
            Debug.LogFormat("item id = {0}, qty = {1}", key, it["c"]);
            string itemId = key;
            int itemQty = (int) it["c"];
            
            // The key must parse as an int, and the user's items must already hold an entry for
            // it, because the returned model is used directly.
            Models.MItem itemUser = app.Game.instance.user.items.find(int.Parse(itemId));
            itemUser.count += itemQty;

            item.addItem(itemId, itemQty);
          }
        }
        
      }
      else
      {
        Debug.LogWarning("Wrong user resources adding!");
      }
    }
  }
}
