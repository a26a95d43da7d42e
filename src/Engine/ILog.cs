/*
 * Declares the logging calls the program uses: three severities, each with a plain and a format
 * form, plus one for exceptions. Log passes each call to the matching UnityEngine.Debug method.
 */
using System;

namespace Engine
{
    public interface ILog
    {
        void log(string message);
        void logFormat(string format, params object[] args);
        void logWarning(string message);
        void logWarningFormat(string format, params object[] args);
        void logError(string message);
        void logErrorFormat(string format, params object[] args);
        void logException(Exception exception);
    }

    /// <summary>
    ///     Writes to Unity's log.
    /// </summary>
    public class Log : ILog
    {
        public void log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public void logFormat(string format, params object[] args)
        {
            // Follows string.Format rules, so a stray brace in format throws a FormatException.
            UnityEngine.Debug.LogFormat(format, args);
        }

        public void logWarning(string message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public void logWarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }

        public void logError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public void logErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        public void logException(Exception exception)
        {
            // Logs the exception with its stack trace, which logError with only its message would
            // not carry.
            UnityEngine.Debug.LogException(exception);
        }
    }
}
