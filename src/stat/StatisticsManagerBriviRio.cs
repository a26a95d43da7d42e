using System;
using System.Collections.Generic;
using Engine;
using utils;
using Xmls;
using Zenject;

namespace stat
{
    /// <summary>
    ///     The in-house (BriviRio) analytics of a level: a game GUID per level, the place a
    ///     purchase was made (addTagPlace), what was spent and bought. Events are kept in events, in
    ///     order, and written to the log; like Game.addStatistics, nothing is sent.
    /// </summary>
    public class StatisticsManagerBriviRio
    {
        /// <summary>One amount of one currency or item, spent or bought.</summary>
        public class BuyStat
        {
            public string currency;
            public string type;
            public string subtype;
            public int amount;
        }

        [Inject]
        private readonly ILog _log;

        [Inject]
        private readonly GameXmlWrapper _gameXML;

        private string _gameGUID = string.Empty;

        public readonly List<Dictionary<string, object>> events = new List<Dictionary<string, object>>();

        /// <summary>Where the next purchases happen ("startlevel", "lobby").</summary>
        public string addTagPlace { get; set; }

        /// <summary>Starts a new game (level) and gives it a new GUID.</summary>
        public void createGameGUID()
        {
            _gameGUID = Guid.NewGuid().ToString();
        }

        public string getGameGUID()
        {
            return _gameGUID;
        }

        public void addLevelStartStatistics()
        {
            add("level_start", new Dictionary<string, object>());
        }

        public void addExpendedItem(BuyStat spent)
        {
            add("expended", describe(spent));
        }

        public void addBuyingStatistics(BuyStat paid, BuyStat[] bought, bool realMoney)
        {
            var data = describe(paid);
            data["bought"] = Array.ConvertAll(bought, describe);
            data["real"] = realMoney;
            add("buying", data);
        }

        /// <summary>"ingame" for a booster used in a level, "prelevel" for one chosen before it, null otherwise.</summary>
        public string checkItemSubtype(int itemId)
        {
            if (_gameXML.getIngameItem(itemId) != null)
            {
                return "ingame";
            }
            var item = _gameXML.getItem(itemId);
            return item != null && item.hasOwnProperty("boost") ? "prelevel" : null;
        }

        private static Dictionary<string, object> describe(BuyStat stat)
        {
            return new Dictionary<string, object>
            {
                { "currency", stat.currency }, { "type", stat.type }, { "subtype", stat.subtype }, { "amount", stat.amount }
            };
        }

        private void add(string name, Dictionary<string, object> data)
        {
            data["event"] = name;
            data["game"] = _gameGUID;
            data["place"] = addTagPlace;
            events.Add(data);
            _log.logFormat("statistics: {0} {1}", name, string.Join(", ", data));
        }
    }
}
