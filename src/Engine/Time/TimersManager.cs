using System.Collections.Generic;

namespace Engine.Time
{
    public interface ITimersManager
    {
        /// <summary>
        ///     A stopped timer that ticks every delay milliseconds once started, endlessly.
        /// </summary>
        Timer createTimer(int delay);

        /// <summary>
        ///     A stopped timer that ticks every delay milliseconds once started, repeatCount times
        ///     and then completes; a repeatCount of 0 ticks endlessly.
        /// </summary>
        Timer createTimer(int delay, int repeatCount);

        /// <summary>
        ///     The timers' clock, in milliseconds since the application started.
        /// </summary>
        int getTime();

        /// <summary>
        ///     Fires the started timers that are due; Game calls it every frame.
        /// </summary>
        void update();
    }

    public class TimersManager : ITimersManager
    {
        private readonly ITime _time;
        private readonly List<Timer> _timers = new List<Timer>();

        public TimersManager(ITime time)
        {
            _time = time;
        }

        public Timer createTimer(int delay)
        {
            return createTimer(delay, 0);
        }

        public Timer createTimer(int delay, int repeatCount)
        {
            return new Timer(this, delay, repeatCount);
        }

        public int getTime()
        {
            return _time.getTimer();
        }

        /// <summary>
        ///     Works on a copy of the started timers, because handlers start and stop timers.
        /// </summary>
        public void update()
        {
            int time = getTime();
            foreach (var timer in _timers.ToArray())
            {
                timer.update(time);
            }
        }

        internal void add(Timer timer)
        {
            _timers.Add(timer);
        }

        internal void remove(Timer timer)
        {
            _timers.Remove(timer);
        }
    }
}
