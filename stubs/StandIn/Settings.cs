// Stand-in engine settings (not Unity): layer tables and the app identifier that the start fills in.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Settings
    {
        // physics layers by index; Unity's built-in ones are preset
        public static string[] LayerNames = DefaultLayers();

        // sorting layers in order
        public static List<string> SortingLayerNames = new List<string> { "Default" };

        public static string Identifier = "com.standin.dollhouse";

        // STANDIN_DATA or ./standin-files (a name without "data/": the game cuts its data path at the first)
        public static string DataRoot
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("STANDIN_DATA");
                if (string.IsNullOrEmpty(d))
                    d = Path.Combine(Directory.GetCurrentDirectory(), "standin-files");
                return Path.GetFullPath(d);
            }
        }

        internal static string[] DefaultLayers()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}
