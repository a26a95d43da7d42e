// Stand-in for the Adjust SDK (com.adjust.sdk): nothing is sent; start records the config and
// trackEvent records each event in the stand-in-only events list. AdjustEnvironment is the project's
// own copy (src/com/adjust/sdk), so the config takes it as an enum value.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustSessionSuccess { }

    public class AdjustSessionFailure { }

    public class AdjustConfig
    {
        public readonly string appToken;
        public readonly Enum environment;
        public AdjustLogLevel logLevel;

        public AdjustConfig(string appToken, Enum environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel level) { logLevel = level; }
        public void setLogDelegate(Action<string> logDelegate) { }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> callback, string sceneName = "Adjust") { }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> callback, string sceneName = "Adjust") { }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;
        public string transactionId;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
    }

    public static class Adjust
    {
        public static AdjustConfig config;
        public static readonly List<AdjustEvent> events = new List<AdjustEvent>();

        public static void start(AdjustConfig adjustConfig) { config = adjustConfig; }
        public static void trackEvent(AdjustEvent adjustEvent) { events.Add(adjustEvent); }
    }
}
