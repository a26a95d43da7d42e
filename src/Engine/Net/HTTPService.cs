/*
 * Sends game-server requests. send copies the caller's fields, adds the auth key and session set
 * by init, and posts them through the executor. execute parses each reply as JSON. A reply that
 * cannot be parsed, or one that has errorCode, fails at once. A transport error resends the same
 * request until the attempts run out. Every failure goes through fail, which tells both the
 * per-request callback and the onError event.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Engine.Net
{
    /// <summary>
    ///     Sends the game server's requests as POST forms with the fields auth_key and session
    ///     added. A transport error is tried again, up to the number of attempts set by init; a
    ///     reply {"errorCode":N} is the server's refusal and is not tried again.
    /// </summary>
    public class HTTPService : IHTTPService
    {
        public const string FIELD_AUTH_KEY = "auth_key";
        public const string FIELD_SESSION = "session";
        public const string FIELD_ERROR_CODE = "errorCode";

        private readonly IURLRequestExecutor _executor;
        private readonly ILog _log;

        /// <summary>
        /// Empty until init is called, so requests sent before init carry empty auth fields.
        /// </summary>
        private string _authKey = string.Empty;
        private string _session = string.Empty;
        /// <summary>
        /// Total tries per request, the first one included. With 1 there is no retry. With 3, a
        /// request that fails twice is sent a third time.
        /// </summary>
        private int _attempts = 1;

        public event Action<string> onError;

        public HTTPService(IURLRequestExecutor executor, ILog log)
        {
            _executor = executor;
            _log = log;
        }

        public void init(string authKey, string session, int attempts)
        {
            _authKey = authKey;
            _session = session;
            _attempts = attempts;
        }

        public void send(string url, Dictionary<string, object> data, Action<object> onComplete, Action<string> onError)
        {
            // This is a copy, so adding the auth fields never changes the caller's dictionary.
            // Null data sends only the auth fields.
            var fields = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
            // The indexer overwrites any auth_key or session the caller put in data.
            fields[FIELD_AUTH_KEY] = _authKey;
            fields[FIELD_SESSION] = _session;

            var request = new URLRequest
            {
                url = url,
                method = HttpMethod.POST,
                data = fields
            };
            // Attempts are counted from 1.
            execute(request, 1, onComplete, onError);
        }

        private void execute(URLRequest request, int attempt, Action<object> onComplete, Action<string> onRequestError)
        {
            _executor.excuteRequest(request,
                result =>
                {
                    JsonData reply;
                    try
                    {
                        // If the result is not a string, the cast throws, and the catch below
                        // turns that into a failure as well.
                        reply = JsonMapper.ToObject((string)result);
                    }
                    catch (Exception e)
                    {
                        fail("bad reply from " + request.url + ": " + e.Message, onRequestError);
                        return;
                    }

                    // IsObject is checked first, so an array or scalar reply goes on to onComplete
                    // without being tested for errorCode.
                    if (reply.IsObject && reply.ContainsKey(FIELD_ERROR_CODE))
                    {
                        fail(FIELD_ERROR_CODE + ": " + reply[FIELD_ERROR_CODE], onRequestError);
                        return;
                    }

                    if (onComplete != null)
                    {
                        onComplete(reply);
                    }
                },
                error =>
                {
                    // Trace with _attempts 3: attempts 1 and 2 log a warning and resend, and the
                    // error of attempt 3 goes to fail.
                    if (attempt < _attempts)
                    {
                        _log.logWarningFormat("HTTP {0} failed ({1}), attempt {2} of {3}", request.url, error, attempt, _attempts);
                        // Resends the same URLRequest object at once, with no delay between tries.
                        execute(request, attempt + 1, onComplete, onRequestError);
                        return;
                    }
                    fail(error, onRequestError);
                });
        }

        /// <summary>
        /// The caller's callback runs before the shared event, and either one may be null.
        /// </summary>
        private void fail(string error, Action<string> onRequestError)
        {
            if (onRequestError != null)
            {
                onRequestError(error);
            }
            if (onError != null)
            {
                onError(error);
            }
        }
    }
}
