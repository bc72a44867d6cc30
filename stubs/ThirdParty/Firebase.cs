// Stand-in for the Firebase SDK's Analytics and Messaging (not Firebase): a device without the Firebase services; events are printed, no message token ever arrives.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        static bool collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
            Console.WriteLine("[analytics] collection " + (enabled ? "enabled" : "disabled"));
        }

        /// <summary>Prints the event; nothing is logged while collection is disabled.</summary>
        public static void LogEvent(string name)
        {
            if (collectionEnabled) Console.WriteLine("[analytics] event " + name);
        }
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    /// <summary>No messaging server can be reached, so no registration token is ever received.</summary>
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        public static void Subscribe(string topic)
        {
            Console.WriteLine("[messaging] subscribe " + topic);
        }
    }
}
