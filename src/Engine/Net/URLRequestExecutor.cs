using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Engine.Net
{
    /// <summary>
    ///     Sends requests through WWW in a coroutine on the coroutine host. POST sends request.data as
    ///     an urlencoded form with request.headers, GET appends it to the address as a query. The
    ///     callbacks run on the frame loop once the reply is in.
    /// </summary>
    public class URLRequestExecutor : IURLRequestExecutor
    {
        private const string FORM_CONTENT_TYPE = "application/x-www-form-urlencoded";

        private readonly bool _textResult;
        private readonly ICoroutineHost _coroutineHost;

        /// <param name="textResult">true: onResult gets the body as a string; false: as bytes.</param>
        public URLRequestExecutor(bool textResult, ICoroutineHost coroutineHost)
        {
            _textResult = textResult;
            _coroutineHost = coroutineHost;
        }

        public void excuteRequest(URLRequest request, Action<object> onResult, Action<string> onError)
        {
            _coroutineHost.StartCoroutine(execute(request, onResult, onError));
        }

        private IEnumerator execute(URLRequest request, Action<object> onResult, Action<string> onError)
        {
            var query = encode(request.data);
            WWW www;
            if (request.method == HttpMethod.POST)
            {
                var headers = new Dictionary<string, string> { { "Content-Type", FORM_CONTENT_TYPE } };
                if (request.headers != null)
                {
                    foreach (var header in request.headers)
                    {
                        headers[header.Key] = header.Value;
                    }
                }
                www = new WWW(request.url, Encoding.UTF8.GetBytes(query), headers);
            }
            else
            {
                var url = query.Length == 0 ? request.url : request.url + (request.url.Contains("?") ? "&" : "?") + query;
                www = new WWW(url);
            }

            while (!www.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                if (onError != null)
                {
                    onError(www.error);
                }
            }
            else if (onResult != null)
            {
                onResult(_textResult ? (object)www.text : www.bytes);
            }
        }

        /// <summary>
        /// "a=1&amp;b=x%20y"; a null value is sent empty.
        /// </summary>
        private static string encode(Dictionary<string, object> data)
        {
            var result = new StringBuilder();
            if (data == null)
            {
                return string.Empty;
            }
            foreach (var pair in data)
            {
                if (result.Length > 0)
                {
                    result.Append('&');
                }
                result.Append(Uri.EscapeDataString(pair.Key)).Append('=')
                    .Append(Uri.EscapeDataString(pair.Value == null ? string.Empty : pair.Value.ToString()));
            }
            return result.ToString();
        }
    }
}
