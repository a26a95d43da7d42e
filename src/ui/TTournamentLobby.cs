using System.Collections.Generic;
using System.Linq;
using utils;
using app;

namespace ui
{
    /// <summary>
    /// The tournament's state: active while the server time lies between the start_time and
    /// end_time of tour.xml; rewards holds the reward id of each place, best first.
    /// </summary>
    public class TTournamentLobby
    {
        public static readonly TTournamentLobby instance = new TTournamentLobby();

        public static bool active;

        public static List<int> rewards = new List<int>();

        public void init()
        {
            var tour = Game.instance.tourXML;
            var now = Game.instance.serverTime;
            active = now >= tour.getTourAttribute("start_time") && now <= tour.getTourAttribute("end_time");
            rewards = tour.getRewards().Select(x => x.attrAsInt("id")).ToList();
        }
    }
}
