/*
 * Holds the user's lottery state loaded from server JSON and owns the timer helper that the
 * lottery icon and exchange window attach to. setData fills every field from short keys and starts
 * the timer when seconds is positive. updateActiveState turns the lottery on from startLevel
 * onward and shows the icon. Setting currentFish to the needed amount or more switches the lottery
 * into the exchange state.
 */
using Engine.Time;
using LitJson;
using UnityEngine;
using utils;

namespace Kitchen
{
    public class LotteryModel
    {
        public bool haveTicket;
        public int seconds;
        public int needFish;
        public bool activated;
        public TimerUpdateHelper timerHelper;
        public int startLevel;
        public int endLevel;
        public int id;
        public bool needExchange;
        public bool active;

        public LotteryModel(ITimersManager timersManager)
        {
            _timersManager = timersManager;
            timerHelper = new TimerUpdateHelper(_timersManager);
        }

        /// <summary>
        /// Stays -1 until setData assigns a parsed count.
        /// </summary>
        private int _currentFish = -1;

        private ITimersManager _timersManager;

        public void setData(JsonData data)
        {
            id = int.Parse(data["i"].ToString());
            // The "s" value sets two flags: 0 marks activated, 2 marks haveTicket, and any other
            // value leaves both false.
            activated = int.Parse(data["s"].ToString()) == 0;
            haveTicket = int.Parse(data["s"].ToString()) == 2;
            seconds = int.Parse(data["at"].ToString());
            startLevel = int.Parse(data["ls"].ToString());
            endLevel = int.Parse(data["le"].ToString());
            // needFish is assigned before currentFish because the currentFish setter compares
            // against it; "ne" 10 and "c" 10 set needExchange.
            needFish = int.Parse(data["ne"].ToString());
            currentFish = int.Parse(data["c"].ToString());

            if (seconds > 0)
            {
                timerHelper.startTimer(seconds);
            }
        }

        public void updateActiveState(int level)
        {
            // Example: an activated lottery with startLevel 5 is active at level 5 and above and
            // inactive at 4.
            active = activated && level >= startLevel;

            if (active && LotteryIcon.instance != null)
            {
                LotteryIcon.instance.initialize();
            }
        }

        public bool completed()
        {
            return currentFish >= needFish;
        }

        public int currentFish
        {
            get { return _currentFish; }
            set
            {
                _currentFish = value;

                // Reaching or passing the needed amount triggers the exchange state, matching
                // completed().
                if (_currentFish >= needFish)
                {
                    activated = false;
                    active = false;
                    needExchange = true;
                }
            }
        }
    }
}
