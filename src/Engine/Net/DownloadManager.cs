/*
 * Downloads files as raw bytes. DownloadManager builds its own URLRequestExecutor on the coroutine
 * host and sends a plain GET through it.
 */
using System;

namespace Engine.Net
{
    public interface IDownloadManager
    {
        /// <summary>
        /// GETs the file at url as bytes.
        /// </summary>
        void download(string url, Action<byte[]> onComplete, Action<string> onError);
    }

    public class DownloadManager : IDownloadManager
    {
        private readonly IURLRequestExecutor _executor;

        public DownloadManager(ICoroutineHost coroutineHost)
        {
            _executor = new URLRequestExecutor(false, coroutineHost);
        }

        public void download(string url, Action<byte[]> onComplete, Action<string> onError)
        {
            // onError goes to the executor unchanged, so a transport error reaches the caller
            // directly, with no retry.
            _executor.excuteRequest(new URLRequest { url = url, method = HttpMethod.GET },
                result =>
                {
                    if (onComplete != null)
                    {
                        // The cast uses as, so a result that is not a byte array reaches
                        // onComplete as null instead of throwing.
                        onComplete(result as byte[]);
                    }
                },
                onError);
        }
    }
}
