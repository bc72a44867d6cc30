// Stand-in for UnityEngine.SceneManagement and AsyncOperation (not Unity): scenes built by code the start registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, StandIn.IAsyncYield
    {
        internal float standInProgress;
        internal bool standInDone;
        internal Action standInActivate;   // the work done when activation is allowed

        public bool isDone { get { return standInDone; } }

        public float progress { get { return standInProgress; } }

        public bool allowSceneActivation { get; set; } = true;

        bool StandIn.IAsyncYield.IsDone { get { return standInDone; } }

        internal void StandInFinish()
        {
            standInProgress = 1f;
            standInDone = true;
        }

        // One host frame: load up to 0.9, then wait for allowSceneActivation, then activate.
        internal void StandInAdvance()
        {
            if (standInDone)
                return;
            // The first frame jumps straight to 0.9 and the next one activates, whatever the scene
            // holds, where in Unity progress climbs over as many frames as the loading takes.
            if (standInProgress < 0.9f)
                standInProgress = 0.9f;
            else if (allowSceneActivation)
            {
                if (standInActivate != null)
                    standInActivate();
                StandInFinish();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    // The host's record of one scene.
    internal sealed class SceneData
    {
        internal static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name = "";
        internal int buildIndex = -1;
        internal bool loaded;
        internal bool placeholder;   // the scene before any load: its objects move into the first scene loaded
        internal readonly List<Transform> roots = new List<Transform>();
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }

        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }

        public bool isLoaded { get { return data != null && data.loaded; } }

        public bool IsValid() { return data != null; }

        public GameObject[] GetRootGameObjects()
        {
            if (data == null)
                return new GameObject[0];
            GameObject[] r = new GameObject[data.roots.Count];
            for (int i = 0; i < r.Length; i++)
                r[i] = data.roots[i].gameObject;
            return r;
        }

        public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.data, b.data); }

        public static bool operator !=(Scene a, Scene b) { return !ReferenceEquals(a.data, b.data); }

        public override bool Equals(object other) { return other is Scene s && s == this; }

        public override int GetHashCode() { return data == null ? 0 : data.handle; }
    }

    public static class SceneManager
    {
        sealed class Registered
        {
            public int buildIndex;
            public string name;
            public Action build;
        }

        static readonly List<Registered> registry = new List<Registered>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static SceneData active;
        static SceneData dontDestroy;
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        static Action deferredLoad;
        static bool loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void StandInReset()
        {
            registry.Clear();
            loaded.Clear();
            pending.Clear();
            deferredLoad = null;
            dontDestroy = null;
            sceneLoaded = null;
            // Before any load the active scene is this nameless placeholder with build index -1,
            // where Unity starts inside the first scene of the build list.
            active = new SceneData { name = "", loaded = true, placeholder = true };
            loaded.Add(active);
        }

        static SceneManager() { StandInReset(); }

        internal static SceneData ActiveData { get { return active; } }

        internal static IEnumerable<SceneData> AllData()
        {
            foreach (SceneData s in loaded.ToArray())
                yield return s;
            if (dontDestroy != null)
                yield return dontDestroy;
        }

        internal static void Register(int buildIndex, string name, Action build)
        {
            registry.RemoveAll(r => r.buildIndex == buildIndex || r.name == name);
            registry.Add(new Registered { buildIndex = buildIndex, name = name, build = build });
        }

        internal static void MoveToDontDestroy(GameObject go)
        {
            if (go.standInScene == null)
                return;
            if (dontDestroy == null)
                dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            if (ReferenceEquals(go.standInScene, dontDestroy))
                return;
            go.standInScene.roots.RemoveAll(t => ReferenceEquals(t, go.transform));
            go.standInScene = dontDestroy;
            dontDestroy.roots.Add(go.transform);
        }

        public static Scene GetActiveScene() { return new Scene(active); }

        static Registered Find(string name)
        {
            foreach (Registered r in registry)
                if (r.name == name || name.EndsWith("/" + r.name + ".unity", StringComparison.Ordinal) || name == r.name + ".unity")
                    return r;
            return null;
        }

        static Registered Find(int buildIndex)
        {
            foreach (Registered r in registry)
                if (r.buildIndex == buildIndex)
                    return r;
            return null;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(Find(sceneName), sceneName, mode); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Request(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode); }

        // Inside a frame the load happens at the start of the next one, as in Unity; outside frames (start, tests) at once.
        static void Request(Registered r, string what, LoadSceneMode mode)
        {
            if (r == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (StandIn.Host.InFrame || loading)
                deferredLoad = () => Load(r, mode);
            else
                Load(r, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Async(Find(sceneName), sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Async(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode); }

        static AsyncOperation Async(Registered r, string what, LoadSceneMode mode)
        {
            if (r == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.standInActivate = () => Load(r, mode);
            pending.Add(op);
            return op;
        }

        // Start of a host frame: a deferred LoadScene, then one step of each async load.
        internal static void StandInFrameStart()
        {
            if (deferredLoad != null)
            {
                Action a = deferredLoad;
                deferredLoad = null;
                a();
            }
            foreach (AsyncOperation op in pending.ToArray())
            {
                op.StandInAdvance();
                if (op.isDone)
                    pending.Remove(op);
            }
        }

        static void Load(Registered r, LoadSceneMode mode)
        {
            loading = true;
            SceneData scene = new SceneData { name = r.name, buildIndex = r.buildIndex, loaded = true };
            SceneData after = mode == LoadSceneMode.Single ? scene : active;
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
                foreach (SceneData s in loaded.ToArray())
                {
                    foreach (Transform t in s.roots.ToArray())
                    {
                        if (s.placeholder)
                        {
                            t.gameObject.standInScene = scene;
                            scene.roots.Add(t);
                        }
                        else
                            StandIn.Lifecycle.DestroyNow(t.gameObject);
                    }
                    s.roots.Clear();
                    s.loaded = false;
                    loaded.Remove(s);
                }
            }
            loaded.Add(scene);
            active = scene;   // objects the build makes go into the new scene
            StandIn.Lifecycle.Suspend();
            try
            {
                r.build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                active = after;
                StandIn.Lifecycle.Resume();
                loading = false;
            }
            if (sceneLoaded != null)
            {
                try
                {
                    sceneLoaded(new Scene(scene), mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
