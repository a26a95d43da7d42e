using System;
using Engine;
using UnityEngine;
using Zenject;

namespace LogSupport
{
    /// <summary>
    /// Collects the application's log messages into the "logs" logger and sends logs to the logging
    /// address on request. Lives on the logManager prefab.
    /// </summary>
    public class LogManager : MonoBehaviour
    {
        private SendLogController _sendLogController;
        private Logger _fullLogsLogger;
        private string _userId;
        private string _logsUrl;

        [Inject]
        private void initialize(DiContainer container, SendLogController sendLogController)
        {
            _sendLogController = sendLogController;
            _fullLogsLogger = container.TryResolveId<Logger>("fullLogsLogger");
            Application.logMessageReceived += onLogMessageReceived;
        }

        public void OnDestroy()
        {
            Application.logMessageReceived -= onLogMessageReceived;
        }

        public void setUserId(string userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// The logging address (flash var URL_FOR_LOGGING, later the data updater's logsUrl), told
        /// by whoever holds it.
        /// </summary>
        public void setLogsUrl(string url)
        {
            _logsUrl = url;
        }

        public AsyncProcess sendLogs(SendLogController.SendLogType type)
        {
            var process = new AsyncProcess();
            StartCoroutine(_sendLogController.send(type, _logsUrl, _userId, process));
            return process;
        }

        private void onLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            var line = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " " + type + ": " + condition;
            if ((type == LogType.Error || type == LogType.Exception) && !string.IsNullOrEmpty(stackTrace))
            {
                line += "\n" + stackTrace;
            }
            _fullLogsLogger.write(line);
        }
    }
}
