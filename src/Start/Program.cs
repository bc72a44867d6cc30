// The start: gives the stand-in engine the project's settings, registers the scenes that are built in code
// (the first commit holds no scene), loads the first one and runs the host loop on the input typed on stdin.
using System;
using Dollhouse.Core;
using StandIn;
using UnityEngine;

namespace Dollhouse.Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Game.Setup();
            Host.Boot(args.Length > 0 ? Game.SceneIndex(args[0]) : 0, typeof(Program).Assembly);
            Host.RunLoop(Console.In);
        }
    }

    public static class Game
    {
        public static readonly string[] Scenes = { "Loading", "framework", "CharacterBuilder", "GPSMap", "CarMap" };

        // The project's settings (physics and sorting layers, identifier), the scenes and the resources.
        public static void Setup()
        {
            string[] layers = { "L_INTERACTIVE", "L_SOCKET", "L_FLOOR", "L_FLOOR_CHARACTER", "L_IGNOREBOUNDS",
                "L_DRIVABLE_ZONE", "L_NON_FLOOR", "L_SHELF" };
            for (int i = 0; i < layers.Length; i++)
                Settings.LayerNames[8 + i] = layers[i];
            Settings.SortingLayerNames = new System.Collections.Generic.List<string>(Enum.GetNames(typeof(SpriteLayer)));
            Settings.Identifier = "com.dollhouse.house";

            Host.RegisterScene(0, Scenes[0], LoadingScene.Build);
            Host.RegisterScene(1, Scenes[1], HouseScene.Build);
            Host.RegisterScene(2, Scenes[2], BuilderScene.Build);
            Host.RegisterScene(3, Scenes[3], MapScenes.BuildGpsMap);
            Host.RegisterScene(4, Scenes[4], MapScenes.BuildCarMap);
            LoadingScene.RegisterResources();
        }

        public static int SceneIndex(string name)
        {
            int index = Array.IndexOf(Scenes, name);
            if (index < 0)
                throw new ArgumentException("no scene named " + name + "; scenes: " + string.Join(", ", Scenes));
            return index;
        }
    }
}
