namespace app
{
    /// <summary>
    /// Forwards game events (purchases, level completion) to the analytics SDKs; resolved once by
    /// Game so that it subscribes.
    /// </summary>
    public interface IGameEventsManager
    {
    }
}
