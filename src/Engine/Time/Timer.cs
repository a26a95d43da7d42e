namespace Engine.Time
{
    /// <summary>
    ///     Ticks every delay milliseconds of the TimersManager's clock between start() and stop():
    ///     each tick adds one to currentCount and calls onTimer; after repeatCount ticks (0 = no
    ///     limit) the timer stops and calls onTimerComplete. When several delays have passed by an
    ///     update, it ticks once for each; a delay of 0 ticks once per update.
    /// </summary>
    public class Timer
    {
        public delegate void OnTimerEvent(TimerEvent type);

        public OnTimerEvent onTimer;
        public OnTimerEvent onTimerComplete;

        private readonly TimersManager _manager;
        private readonly int _repeatCount;
        private int _delay;
        private int _currentCount;
        private bool _isStarted;
        private bool _isPaused;
        private int _nextTime;
        private int _timeLeft;

        internal Timer(TimersManager manager, int delay, int repeatCount)
        {
            _manager = manager;
            _delay = delay;
            _repeatCount = repeatCount;
        }

        public int currentCount
        {
            get { return _currentCount; }
        }

        /// <summary>
        ///     True from start() to stop(), paused or not.
        /// </summary>
        public bool isStarted
        {
            get { return _isStarted; }
        }

        public bool isPaused
        {
            get { return _isPaused; }
        }

        /// <summary>
        ///     The first tick comes one delay from now; a started timer is left as it is.
        /// </summary>
        public void start()
        {
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;
            _isPaused = false;
            _nextTime = _manager.getTime() + _delay;
            _manager.add(this);
        }

        /// <summary>
        ///     Keeps currentCount, so a restart counts on from it.
        /// </summary>
        public void stop()
        {
            if (!_isStarted)
            {
                return;
            }

            _isStarted = false;
            _isPaused = false;
            _manager.remove(this);
        }

        /// <summary>
        ///     Stops the timer and sets currentCount back to 0.
        /// </summary>
        public void reset()
        {
            stop();
            _currentCount = 0;
        }

        /// <summary>
        ///     Holds a started timer; resume() goes on with the time that was left to the next tick.
        /// </summary>
        public void pause()
        {
            if (!_isStarted || _isPaused)
            {
                return;
            }

            _isPaused = true;
            _timeLeft = _nextTime - _manager.getTime();
        }

        public void resume()
        {
            if (!_isPaused)
            {
                return;
            }

            _isPaused = false;
            _nextTime = _manager.getTime() + _timeLeft;
        }

        /// <summary>
        ///     Used from the next start() or the next tick on.
        /// </summary>
        public void setDelay(int delay)
        {
            _delay = delay;
        }

        internal void update(int time)
        {
            while (_isStarted && !_isPaused && time >= _nextTime)
            {
                _nextTime += _delay;
                _currentCount++;
                onTimer?.Invoke(TimerEvent.TIMER);

                if (_isStarted && _repeatCount > 0 && _currentCount >= _repeatCount)
                {
                    stop();
                    onTimerComplete?.Invoke(TimerEvent.TIMER_COMPLETE);
                }

                if (_delay <= 0)
                {
                    break;
                }
            }
        }
    }
}
