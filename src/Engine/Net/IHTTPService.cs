using System;
using System.Collections.Generic;

namespace Engine.Net
{
    /// <summary>
    ///     Requests to the game server, signed with the player's auth key and session.
    /// </summary>
    public interface IHTTPService
    {
        /// <summary>
        /// Every failed request is told here too, as "errorCode: N" for an error code of the
        /// server (112: another session is active), or as the transport error.
        /// </summary>
        event Action<string> onError;

        void init(string authKey, string session, int attempts);

        /// <summary>
        /// POSTs data with the auth key and session to url; onComplete gets the parsed reply
        /// (LitJson.JsonData, the envelope included).
        /// </summary>
        void send(string url, Dictionary<string, object> data, Action<object> onComplete, Action<string> onError);
    }
}
