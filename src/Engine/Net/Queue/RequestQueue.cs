namespace Engine.Net.Queue
{
    /// <summary>
    ///     The namespace of queued requests, which ProjectInstaller imports; no request is queued in
    ///     this program, so it holds no type in use.
    /// </summary>
    internal static class RequestQueue
    {
    }
}
