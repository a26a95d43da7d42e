namespace LogSupport
{
    /// <summary>
    /// Polls the server for resources granted to the player and adds them to the user (see
    /// helpers.ResourcesAccruingHelper); requests may be disallowed (allowSendRequest).
    /// </summary>
    public interface IResourcesAccruingController
    {
        bool allowSendRequest { get; }
        void init();
        void startPollingServer();
    }
}
