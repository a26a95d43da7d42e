using System;
using System.Collections.Generic;
using Engine.Time;
using UnityEngine.UI;

namespace utils
{
    /// <summary>
    ///     A countdown in whole seconds on the timers' clock. Each second it calls the tick handler
    ///     with the seconds left and shows them ("1:05") in the texts added with addData; at 0 it
    ///     stops and calls their end handlers once.
    /// </summary>
    public class TimerUpdateHelper
    {
        private readonly ITimersManager _timersManager;
        private readonly Dictionary<TimeHelperType, KeyValuePair<Text, Action>> _views =
            new Dictionary<TimeHelperType, KeyValuePair<Text, Action>>();
        private Timer _timer;
        private Action<int> _tick;
        private int _seconds;

        public TimerUpdateHelper(ITimersManager timersManager)
        {
            _timersManager = timersManager;
        }

        /// <summary>
        ///     Starts the countdown again from seconds.
        /// </summary>
        public void startTimer(int seconds, Action<int> tick = null)
        {
            _seconds = seconds;
            _tick = tick;
            if (_timer == null)
            {
                _timer = _timersManager.createTimer(1000);
                _timer.onTimer += onTimer;
            }
            _timer.reset();
            _timer.start();
        }

        /// <summary>
        ///     Shows the countdown in text (a later call for the same type replaces it); onEnd runs
        ///     when it reaches 0.
        /// </summary>
        public void addData(TimeHelperType type, Text text, Action onEnd)
        {
            _views[type] = new KeyValuePair<Text, Action>(text, onEnd);
            showTime(text);
        }

        /// <summary>
        ///     Stops the countdown and forgets the texts, without calling their end handlers.
        /// </summary>
        public void destroyCl()
        {
            if (_timer != null)
            {
                _timer.stop();
            }
            _views.Clear();
        }

        private void onTimer(TimerEvent e)
        {
            _seconds--;
            if (_tick != null)
            {
                _tick(_seconds);
            }
            var views = new List<KeyValuePair<Text, Action>>(_views.Values);
            foreach (var view in views)
            {
                showTime(view.Key);
            }
            if (_seconds > 0)
            {
                return;
            }
            destroyCl();
            foreach (var view in views)
            {
                view.Value?.Invoke();
            }
        }

        private void showTime(Text text)
        {
            // A view destroyed before the end reads as null, as Unity's objects do.
            if (text != null)
            {
                text.text = DateFormater.secToTimeString(_seconds, ":");
            }
        }
    }
}
