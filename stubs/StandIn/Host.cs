// Stand-in engine host (not Unity): the fixed-step frame loop, scene and resource registry, typed-input commands and `show`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Host
    {
        /// <summary>
        /// Every frame advances time by exactly this step, with Time.deltaTime scaled by timeScale,
        /// whereas Unity measures the real time elapsed for each frame.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        // frames run so far
        public static int Frame { get { return Time.standInFrame; } }

        // after input, before Update: physics step, UI event dispatch
        public static event Action BeforeUpdate;

        // after LateUpdate: animators, particles, audio time, tweens
        public static event Action AfterLateUpdate;

        // an object is really destroyed
        public static event Action<UnityEngine.Object> Destroyed;

        // world -> screen pixels for `show` (set by the camera part)
        public static Func<Vector3, Vector3> WorldToScreen;

        // other parts clear their static state here (subscribe from a module initializer)
        internal static event Action Resetting;

        internal static bool InFrame;
        internal static bool quitRequested;

        // the touch held between commands
        static bool touchHeld;
        static Vector2 touchPos;

        internal static void RaiseDestroyed(UnityEngine.Object obj)
        {
            Action<UnityEngine.Object> d = Destroyed;
            if (d != null)
                d(obj);
        }

        // ---- registry ----

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            SceneManager.Register(buildIndex, name, build);
        }

        public static void RegisterResource(string path, UnityEngine.Object asset)
        {
            Resources.StandInRegister(path, asset);
        }

        // A prefab: a GameObject (with whatever `build` adds under it) kept outside every scene and never
        // awake; Instantiate makes live copies.
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            Lifecycle.assetDepth++;
            try
            {
                GameObject go = new GameObject(name);
                if (build != null)
                    build(go);
                return go;
            }
            finally
            {
                Lifecycle.assetDepth--;
            }
        }

        // Runs the [RuntimeInitializeOnLoadMethod] methods of that load type found in the assemblies.
        public static void RunInitializers(RuntimeInitializeLoadType when, params Assembly[] assemblies)
        {
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        foreach (RuntimeInitializeOnLoadMethodAttribute attr in m.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                            if (attr.loadType == when && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                                Messages.Invoke(null, m, null);
            }
        }

        // Start-up: the before-scene initializers, the first scene, the after-scene initializers.
        public static void Boot(int firstScene, params Assembly[] scripts)
        {
            // Only the BeforeSceneLoad and AfterSceneLoad initializers run here, around loading
            // the first scene; Unity also runs methods marked with its other load types, such as
            // SubsystemRegistration and AfterAssembliesLoaded, at start-up.
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad, scripts);
            SceneManager.LoadScene(firstScene);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad, scripts);
        }

        // Tests: clear every scene, time, input, registry state (the other parts' hooks stay).
        public static void Reset()
        {
            foreach (SceneData s in SceneManager.AllData())
                foreach (Transform t in s.roots.ToArray())
                    Lifecycle.DestroyNow(t.gameObject);
            SceneManager.StandInReset();
            Lifecycle.Reset();
            Scheduler.Reset();
            Resources.StandInReset();
            PlayerPrefs.StandInReset();
            Input.StandInReset();
            Time.standInTime = 0;
            Time.standInUnscaledTime = 0;
            Time.standInDelta = 0f;
            Time.standInUnscaledDelta = 0f;
            Time.standInFrame = 0;
            Time.timeScale = 1f;
            InFrame = false;
            quitRequested = false;
            touchHeld = false;
            Application.StandInReset();
            Hook(Resetting);
        }

        // ---- scene objects ----

        public static IEnumerable<GameObject> AllGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (SceneData s in SceneManager.AllData())
                foreach (Transform t in s.roots)
                    Collect(t, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            if (t.gameObject.standInDestroyed)
                return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children)
                Collect(c, list);
        }

        public static string PathOf(GameObject go)
        {
            if (ReferenceEquals(go, null))
                return "";
            StringBuilder sb = new StringBuilder(go.name);
            for (Transform t = go.transform.parentT; t != null; t = t.parentT)
                sb.Insert(0, t.gameObject.name + "/");
            return sb.ToString();
        }

        // Calls the method (private or inherited) on every enabled MonoBehaviour of go that defines it.
        internal static void SendMessageTo(GameObject go, string method, object arg)
        {
            if (go == null)
                return;
            Messages.Send(go, method, arg, true);
        }

        // ---- the frame ----

        static void StartPass()
        {
            foreach (MonoBehaviour b in Lifecycle.behaviours.ToArray())
                if (!b.standInStarted && b.standInEnableCalled && !b.standInDestroyed)
                {
                    b.standInStarted = true;
                    Messages.CallBehaviour(b, "Start", null, false);
                }
        }

        static void UpdatePass(string message)
        {
            foreach (MonoBehaviour b in Lifecycle.behaviours.ToArray())
                if (b.standInStarted && b.standInEnableCalled && !b.standInDestroyed && b.enabled && Messages.Has(b.GetType(), message))
                    Messages.CallBehaviour(b, message, null, false);
        }

        static void Hook(Action a)
        {
            if (a == null)
                return;
            foreach (Action h in a.GetInvocationList())
            {
                try
                {
                    h();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.standInFrame++;
                Time.standInUnscaledDelta = FrameTime;
                Time.standInUnscaledTime += FrameTime;
                Time.standInDelta = FrameTime * Time.timeScale;
                Time.standInTime += Time.standInDelta;
                SceneManager.StandInFrameStart();
                StartPass();
                Hook(BeforeUpdate);
                StartPass();
                Scheduler.RunInvokes();
                UpdatePass("Update");
                Scheduler.RunCoroutines();
                UpdatePass("LateUpdate");
                Hook(AfterLateUpdate);
                Scheduler.RunEndOfFrame();
                Lifecycle.ProcessDestroys();
                Lifecycle.DropDestroyed();
            }
            finally
            {
                Input.StandInEndFrame();
                InFrame = false;
            }
        }

        // One frame with the given touch phase at pos (null: the held touch stays, or none).
        static void TouchFrame(TouchPhase? phase, Vector2 pos)
        {
            if (phase != null)
            {
                Input.StandInSetTouch(phase, pos);
                touchPos = pos;
                touchHeld = phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
            }
            else if (touchHeld)
                Input.StandInSetTouch(TouchPhase.Stationary, touchPos);
            else
                Input.StandInSetTouch(null, touchPos);
            RunFrame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !quitRequested; i++)
                TouchFrame(null, touchPos);
        }

        public static void Wait(float seconds)
        {
            if (seconds <= 0f)
                return;
            RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));
        }

        // ---- typed input ----

        static float F(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

        // One typed command; false on quit (or after Application.Quit).
        public static bool Execute(string commandLine)
        {
            if (quitRequested)
                return false;
            string line = commandLine;
            int hash = line.IndexOf('#');
            if (hash >= 0)
                line = line.Substring(0, hash);
            string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
                return true;
            try
            {
                switch (a[0].ToLowerInvariant())
                {
                    case "wait":
                        Wait(F(a[1]));
                        break;
                    case "tap":
                        {
                            Vector2 p = new Vector2(F(a[1]), F(a[2]));
                            TouchFrame(TouchPhase.Began, p);
                            TouchFrame(TouchPhase.Ended, p);
                            break;
                        }
                    case "drag":
                        {
                            Vector2 p1 = new Vector2(F(a[1]), F(a[2]));
                            Vector2 p2 = new Vector2(F(a[3]), F(a[4]));
                            float secs = a.Length > 5 ? F(a[5]) : 0.5f;
                            int n = Math.Max(1, (int)Math.Round(secs / FrameTime));
                            TouchFrame(TouchPhase.Began, p1);
                            for (int i = 1; i <= n && !quitRequested; i++)
                            {
                                float k = (float)i / n;
                                TouchFrame(TouchPhase.Moved, new Vector2(p1.x + (p2.x - p1.x) * k, p1.y + (p2.y - p1.y) * k));
                            }
                            TouchFrame(TouchPhase.Ended, p2);
                            break;
                        }
                    case "down":
                        TouchFrame(TouchPhase.Began, new Vector2(F(a[1]), F(a[2])));
                        break;
                    case "move":
                        TouchFrame(TouchPhase.Moved, new Vector2(F(a[1]), F(a[2])));
                        break;
                    case "up":
                        TouchFrame(TouchPhase.Ended, new Vector2(F(a[1]), F(a[2])));
                        break;
                    case "key":
                        {
                            KeyCode key;
                            if (!Enum.TryParse(a[1], true, out key))
                            {
                                Console.Error.WriteLine("unknown key: " + a[1]);
                                break;
                            }
                            Input.StandInPressKey(key);
                            TouchFrame(null, touchPos);
                            break;
                        }
                    case "pause":
                    case "resume":
                        {
                            bool paused = a[0].ToLowerInvariant() == "pause";
                            foreach (MonoBehaviour b in Lifecycle.behaviours.ToArray())
                                if (!b.standInDestroyed && b.standInAwoken && b.gameObject.activeInHierarchy)
                                    Messages.CallBehaviour(b, "OnApplicationPause", paused, true);
                            break;
                        }
                    case "show":
                        Show(a.Length > 1 ? line.Trim().Substring(4).Trim() : null);
                        break;
                    case "quit":
                        quitRequested = true;
                        break;
                    default:
                        Console.Error.WriteLine("unknown command: " + a[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Console.Error.WriteLine("bad command: " + commandLine.Trim());
            }
            return !quitRequested;
        }

        // Reads commands a line at a time until the input ends, `quit`, or Application.Quit.
        public static void RunLoop(TextReader input)
        {
            string line;
            while (!quitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line))
                    break;
            PlayerPrefs.Save();
        }

        // ---- show: the screen stand-in ----

        static string N(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        static void Show(string path)
        {
            if (path == null)
            {
                foreach (SceneData s in SceneManager.AllData())
                    foreach (Transform t in s.roots.ToArray())
                        ShowTree(t, 0);
                return;
            }
            Transform found = FindPath(path);
            if (found == null)
                Console.Out.WriteLine("(nothing at " + path + ")");
            else
                ShowTree(found, 0);
        }

        static Transform FindPath(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (SceneData s in SceneManager.AllData())
                foreach (Transform t in s.roots)
                    if (t.gameObject.name == parts[0])
                    {
                        Transform r = parts.Length == 1 ? t : t.Find(parts[1]);
                        if (r != null)
                            return r;
                    }
            return null;
        }

        static void ShowTree(Transform t, int depth)
        {
            GameObject go = t.gameObject;
            StringBuilder sb = new StringBuilder();
            sb.Append(' ', depth * 2);
            sb.Append(PathOf(go));
            sb.Append(go.activeInHierarchy ? " active" : go.activeSelf ? " inactive(parent)" : " inactive");
            Vector3 p = t.position;
            sb.Append(" pos=(").Append(N(p.x)).Append(", ").Append(N(p.y)).Append(", ").Append(N(p.z)).Append(")");
            if (WorldToScreen != null)
            {
                try
                {
                    Vector3 sp = WorldToScreen(p);
                    sb.Append(" screen=(").Append(N(sp.x)).Append(", ").Append(N(sp.y)).Append(")");
                }
                catch (Exception)
                {
                }
            }
            foreach (Component c in go.components.ToArray())
            {
                string frag = null;
                try
                {
                    frag = c.StandInDescribe();
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(frag))
                    sb.Append(' ').Append(frag);
            }
            Console.Out.WriteLine(sb.ToString());
            foreach (Transform c in t.children.ToArray())
                ShowTree(c, depth + 1);
        }
    }
}
