namespace Engine.Time
{
    /// <summary>
    ///     What a timer's handler is told: a tick (onTimer) or the last tick's completion
    ///     (onTimerComplete).
    /// </summary>
    public enum TimerEvent
    {
        TIMER,
        TIMER_COMPLETE
    }
}
