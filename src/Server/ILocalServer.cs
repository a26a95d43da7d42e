using System;
using Engine.Net;
using Zenject;

namespace Server
{
    /// <summary>
    ///     The local copy of the game server's logic: answers the gameplay requests on the device.
    /// </summary>
    public interface ILocalServer
    {
        void init(DiContainer container);

        /// <summary>
        /// Runs the executer of request.url (a request prefix such as "/l/s"); onComplete gets the
        /// reply as a JSON string in the server's envelope {"response":{...}}, and the request.
        /// </summary>
        void execute(URLRequest request, Action<object, URLRequest> onComplete);
    }
}
