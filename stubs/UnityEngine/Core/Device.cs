// Stand-in for UnityEngine's Screen, SystemInfo and SleepTimeout (not Unity): a 1280x720 Android-like device.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed values in this stub; Unity reports the device's real screen.
        /// </summary>
        public static int width { get { return 1280; } }

        public static int height { get { return 720; } }

        public static float dpi { get { return 320f; } }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class SystemInfo
    {
        public static int systemMemorySize { get { return 2048; } }

        public static string deviceUniqueIdentifier { get { return "standin-" + StandIn.Settings.Identifier; } }

        public static string deviceModel { get { return "StandIn Device"; } }

        public static string operatingSystem { get { return "Android OS 9 / API-28 (StandIn)"; } }
    }
}
