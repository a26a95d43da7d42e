using System;

namespace Engine.Net
{
    /// <summary>
    ///     Runs one HTTP request.
    /// </summary>
    public interface IURLRequestExecutor
    {
        /// <summary>
        /// Sends the request; onResult gets the reply body (the text, or the bytes for an executor
        /// made to return bytes), onError the transport error.
        /// </summary>
        void excuteRequest(URLRequest request, Action<object> onResult, Action<string> onError);
    }
}
