// Stand-in for UnityEngine's Application (not Unity): data paths under STANDIN_DATA, Quit, OpenURL, log hook.
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void StandInReset() { logMessageReceived = null; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null)
                cb(condition, stackTrace, type);
        }

        static string AppFolder(string leaf)
        {
            string path = Path.Combine(StandIn.Settings.DataRoot, "Android", "data", StandIn.Settings.Identifier, leaf);
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/');
        }

        public static string persistentDataPath { get { return AppFolder("files"); } }

        public static string temporaryCachePath { get { return AppFolder("cache"); } }

        public static bool isPlaying { get { return true; } }

        public static string identifier { get { return StandIn.Settings.Identifier; } }

        public static string version { get; internal set; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;

        // A device without a connection while the environment variable STANDIN_OFFLINE is set.
        public static NetworkReachability internetReachability
        {
            get { return string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("STANDIN_OFFLINE")) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        // Ends the host's loop and writes PlayerPrefs, as Unity does on quit.
        public static void Quit() { StandIn.Host.quitRequested = true; PlayerPrefs.Save(); }

        /// <summary>
        /// Unity opens the address in the device's browser; this stub only writes it to standard
        /// output.
        /// </summary>
        public static void OpenURL(string url) { System.Console.Out.WriteLine("[url] " + url); }

        /// <summary>
        /// An empty body, unlike Unity, where this sets the stack traces logged for that log type.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
    }
}
