using System;
using System.IO;
using Dollhouse.Core;
using Dollhouse.Start;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dollhouse.Tests
{
    // Starts the game as the start program does, on a data folder of the test's own, and drives it through the host.
    public static class TestGame
    {
        public static string Data { get; private set; }

        // A fresh engine and data folder; the start's scenes registered.
        public static void Setup(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "dollhouse-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("STANDIN_DATA", Data);
            Host.Reset();
            Game.Setup();
        }

        // From scene 0 to the started house: the loading screen, the house, the start delay.
        public static DHGameManager StartHouse(string data = null)
        {
            Setup(data);
            Host.Boot(0, typeof(Game).Assembly);
            Host.Wait(4f);
            return DHGameManager.Instance;
        }

        public static void Run(params string[] commands)
        {
            foreach (string command in commands)
                Host.Execute(command);
        }

        public static GameObject Find(string path)
        {
            foreach (GameObject go in Host.AllGameObjects())
                if (Host.PathOf(go) == path)
                    return go;
            return null;
        }

        // The screen pixel of a world point, as `tap` takes it.
        public static string At(Vector3 world)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            return (int)Math.Round(screen.x) + " " + (int)Math.Round(screen.y);
        }
    }
}
