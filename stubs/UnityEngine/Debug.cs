// Stand-in for UnityEngine (Unity's engine API): Debug logging to the console (errors and exceptions to
// stderr), raising Application.logMessageReceived as Unity does.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.ToString());
            // The condition starts with the exception type's full name, such as
            // System.NullReferenceException. Unity's log uses the short type name there.
            Application.raiseLog(exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else if (type == LogType.Warning)
            {
                Console.Out.WriteLine("Warning: " + text);
            }
            else
            {
                Console.Error.WriteLine("Error: " + text);
            }
            Application.raiseLog(text, Environment.StackTrace, type);
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
