/*
 * Loads text over HTTP. URLLoader sends a GET through the injected executor and passes the reply
 * on as a string.
 */
using System;

namespace Engine.Net
{
    public interface IURLLoader
    {
        /// <summary>
        /// GETs the text at url.
        /// </summary>
        void load(string url, Action<string> onComplete, Action<string> onError);
    }

    public class URLLoader : IURLLoader
    {
        private readonly IURLRequestExecutor _executor;

        public URLLoader(IURLRequestExecutor executor)
        {
            _executor = executor;
        }

        public void load(string url, Action<string> onComplete, Action<string> onError)
        {
            // onError goes to the executor unchanged, so errors reach the caller directly, with no
            // retry.
            _executor.excuteRequest(new URLRequest { url = url, method = HttpMethod.GET },
                result =>
                {
                    if (onComplete != null)
                    {
                        // The cast uses as, so a result that is not a string, such as bytes,
                        // arrives as null.
                        onComplete(result as string);
                    }
                },
                onError);
        }
    }
}
