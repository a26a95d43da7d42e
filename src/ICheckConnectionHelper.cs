/// <summary>
/// Watches the connection. OnChanged("isOnline", old, now) is raised at the first check after init
/// (old null) and at every change; now is a bool, true when online.
/// </summary>
public interface ICheckConnectionHelper : Engine.IObservable
{
    void init();

    /// <summary>
    /// The connection as it is now, without waiting for the next check.
    /// </summary>
    bool getConnectionSatusImmediately();
}
