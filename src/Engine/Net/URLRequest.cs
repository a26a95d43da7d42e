using System.Collections.Generic;

namespace Engine.Net
{
    public enum HttpMethod
    {
        GET,
        POST
    }

    /// <summary>
    ///     One request: its address (a full URL, or a request prefix such as "/l/s" for the local
    ///     server), its method, its parameters and extra headers.
    /// </summary>
    public class URLRequest
    {
        public string url;
        public HttpMethod method;
        public Dictionary<string, object> data;
        public Dictionary<string, string> headers;
    }
}
