using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;
using Zenject;

namespace LogSupport
{
    /// <summary>
    /// Posts one log (FULL: the "logs" logger, RESOURSES: the "resLogs" logger) to the logging
    /// address, encoded by the platform's LogCodec, and empties the log once the post succeeded.
    /// </summary>
    public class SendLogController
    {
        public enum SendLogType
        {
            FULL,
            RESOURSES
        }

        private readonly Logger _fullLogsLogger;
        private readonly Logger _resLogsLogger;
        private readonly LogCodec _codec;

        /// <summary>
        /// The loggers are the two bound by id: fullLogsLogger ("logs") and resLogsLogger ("resLogs").
        /// </summary>
        public SendLogController(DiContainer container, LogCodec codec)
        {
            _fullLogsLogger = container.TryResolveId<Logger>("fullLogsLogger");
            _resLogsLogger = container.TryResolveId<Logger>("resLogsLogger");
            _codec = codec;
        }

        /// <summary>
        /// The user id and the log type go in the headers User-Id and Log-Type. Without an address
        /// nothing is sent and the process ends with an error, so a caller waiting on it goes on.
        /// </summary>
        public IEnumerator send(SendLogType type, string url, string userId, AsyncProcess process)
        {
            if (string.IsNullOrEmpty(url))
            {
                process.error = "no logging address";
                process.isDone = true;
                yield break;
            }

            var logger = type == SendLogType.FULL ? _fullLogsLogger : _resLogsLogger;
            var headers = new Dictionary<string, string>
            {
                { "Content-Type", _codec.contentType },
                { "User-Id", userId ?? "" },
                { "Log-Type", type.ToString() }
            };
            using (var www = new WWW(url, _codec.encode(logger.read()), headers))
            {
                while (!www.isDone && string.IsNullOrEmpty(www.error))
                {
                    process.progress = www.progress;
                    yield return null;
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    logger.clear();
                    process.progress = 1;
                }
                else
                {
                    process.error = www.error;
                }
                process.isDone = true;
            }
        }
    }
}
