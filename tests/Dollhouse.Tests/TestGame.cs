using System;
using System.Collections;
using System.IO;
using System.Reflection;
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
            if (Data != null && Data != data && Directory.Exists(Data))
                Directory.Delete(Data, true);
            Data = data ?? Path.Combine(Path.GetTempPath(), "dh-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("STANDIN_DATA", Data);
            Host.Reset();
            FreshStatics();
            Game.Setup();
        }

        // Each test is a new start of the program: the game's statics that outlive its scenes start afresh (the save
        // folder, the sharing with its first load, the registries and tables).
        static void FreshStatics()
        {
            typeof(DHGameManager).GetField("sharedFolder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            DHSharing.Instance = null;
            typeof(DHSharing).GetField("firstLoad", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DHSharing.Instance, false);
            // The serializers listen to the sharing: made anew with it (SerializationTypes.Startup sets them up when empty).
            ((IDictionary)typeof(FastSerializer.SerializationTypes).GetField("IDToSerializationHandlers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            foreach (Type type in typeof(DHGameManager).Assembly.GetTypes())
                if (type.Namespace != null && type.Namespace.StartsWith("Dollhouse") && !type.ContainsGenericParameters)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.IsLiteral ? null : field.GetValue(null);
                        if (value is IDictionary)
                            ((IDictionary)value).Clear();
                        else if (value is IList && !((IList)value).IsFixedSize)
                            ((IList)value).Clear();
                    }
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

        // What the game printed while the action ran.
        public static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        // What the game printed while the commands ran.
        public static string Output(params string[] commands)
        {
            return Output(() => Run(commands));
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
