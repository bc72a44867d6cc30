// Stand-in engine helper (not Unity): component creation, activation, Awake/OnEnable/OnDisable/OnDestroy, destruction.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    /// <summary>
    /// Tracks every added script and moves it through Awake, OnEnable, OnDisable and OnDestroy as
    /// components are added, objects are activated, deactivated or reparented, and objects or
    /// components are destroyed. Suspend calls nest. While any is in effect, newly added or
    /// activated scripts are queued and woken in order at the outermost Resume, so everything built
    /// in between exists before any of it wakes. GameObjects created while assetDepth is above zero
    /// are prefab assets, kept out of every scene and never woken. A delayed destroy is queued with
    /// its due time and carried out by ProcessDestroys. Destroyed scripts leave the behaviours list
    /// only at DropDestroyed.
    /// </summary>
    internal static class Lifecycle
    {
        // every script added so far, in order (destroyed ones are dropped at frame end)
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        // >0: scripts added now wait for Resume before Awake/OnEnable (scene build, Instantiate)
        static int suspend;
        static readonly List<MonoBehaviour> waiting = new List<MonoBehaviour>();

        // >0: new GameObjects are prefab assets (no scene, no lifecycle)
        internal static int assetDepth;

        static readonly List<KeyValuePair<UnityEngine.Object, double>> pendingDestroy = new List<KeyValuePair<UnityEngine.Object, double>>();

        static readonly HashSet<string> notAddable = new HashSet<string>
        {
            "UnityEngine.Component", "UnityEngine.Behaviour", "UnityEngine.MonoBehaviour", "UnityEngine.Renderer",
            "UnityEngine.Collider2D", "UnityEngine.Collider", "UnityEngine.Joint2D", "UnityEngine.AnchoredJoint2D",
            "UnityEngine.Effector2D"
        };

        internal static void Reset()
        {
            behaviours.Clear();
            suspend = 0;
            waiting.Clear();
            assetDepth = 0;
            pendingDestroy.Clear();
        }

        internal static int IndexOf(List<Transform> list, Transform t)
        {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], t))
                    return i;
            return -1;
        }

        static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], item))
                {
                    list.RemoveAt(i);
                    return;
                }
        }

        // ---- creation ----

        internal static void InitGameObject(GameObject go)
        {
            Transform t = (Transform)Activator.CreateInstance(typeof(Transform), true);
            t.standInGameObject = go;
            go.components.Add(t);
            go.standInTransform = t;
            if (assetDepth > 0)
                go.standInAsset = true;
            else
            {
                SceneData sd = SceneManager.ActiveData;
                go.standInScene = sd;
                sd.roots.Add(t);
            }
            t.StandInAttached();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (go.standInTransform.GetType() == type || type == typeof(Transform))
                    return go.standInTransform;
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && !notAddable.Contains(req.FullName) && go.GetComponent(req) == null)
                        AddComponent(go, req);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.standInGameObject = go;
            go.components.Add(c);
            c.StandInAttached();
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (go.standInAsset)
                    return c;
                if (suspend > 0)
                    waiting.Add(b);
                else if (go.activeInHierarchy)
                    Wake(b);
            }
            return c;
        }

        // A script made by Instantiate (under Suspend): Awake/OnEnable come at Resume.
        internal static void RegisterClone(MonoBehaviour b)
        {
            behaviours.Add(b);
            waiting.Add(b);
        }

        // AddComponent<RectTransform>(): the new transform takes the old one's place and pose.
        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.standInTransform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.standInGameObject = go;
            t.lp = old.lp;
            t.lr = old.lr;
            t.ls = old.ls;
            t.parentT = old.parentT;
            t.children.AddRange(old.children);
            foreach (Transform c in t.children)
                c.parentT = t;
            List<Transform> siblings = old.parentT != null ? old.parentT.children : RootList(go);
            if (siblings != null)
                siblings[IndexOf(siblings, old)] = t;
            go.components[go.components.IndexOf(old)] = t;
            go.standInTransform = t;
            old.children.Clear();
            old.parentT = null;
            old.standInDestroyed = true;
            t.StandInAttached();
            return t;
        }

        // ---- Awake / OnEnable / OnDisable ----

        static void Wake(MonoBehaviour b)
        {
            if (b.standInDestroyed)
                return;
            if (!b.standInAwoken)
            {
                b.standInAwoken = true;
                Messages.CallBehaviour(b, "Awake", null, false);
            }
            if (b.enabled && !b.standInEnableCalled && !b.standInDestroyed && b.gameObject.activeInHierarchy)
            {
                b.standInEnableCalled = true;
                Messages.CallBehaviour(b, "OnEnable", null, false);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.standInEnableCalled)
                return;
            b.standInEnableCalled = false;
            Messages.CallBehaviour(b, "OnDisable", null, false);
        }

        internal static void Suspend() { suspend++; }

        // Ends a Suspend: the scripts added meanwhile get Awake and OnEnable now, in the order they were added.
        internal static void Resume()
        {
            if (--suspend > 0)
                return;
            MonoBehaviour[] list = waiting.ToArray();
            waiting.Clear();
            foreach (MonoBehaviour b in list)
                if (!b.standInDestroyed && !b.gameObject.standInAsset && b.gameObject.activeInHierarchy)
                    Wake(b);
        }

        internal static void ActiveChanged(GameObject go, bool now)
        {
            if (go.standInAsset)
                return;
            if (now)
                ActivateTree(go);
            else
                DeactivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeSelf || go.standInDestroyed)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c is MonoBehaviour b)
                {
                    if (suspend > 0)
                    {
                        if (!waiting.Contains(b))
                            waiting.Add(b);
                    }
                    else
                        Wake(b);
                }
            }
            foreach (Transform t in go.standInTransform.children.ToArray())
                ActivateTree(t.gameObject);
        }

        // the object that was switched off is passed with top = true (its own activeSelf is already false)
        static void DeactivateTree(GameObject go, bool top = true)
        {
            if (!top && !go.activeSelf || go.standInDestroyed)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    Scheduler.StopAll(b);
                }
            foreach (Transform t in go.standInTransform.children.ToArray())
                DeactivateTree(t.gameObject, false);
        }

        internal static void BehaviourEnabledChanged(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (go == null || go.standInAsset || b.standInDestroyed || !b.standInAwoken || !go.activeInHierarchy)
                return;
            if (b.enabled && !b.standInEnableCalled)
            {
                b.standInEnableCalled = true;
                Messages.CallBehaviour(b, "OnEnable", null, false);
            }
            else if (!b.enabled)
                Disable(b);
        }

        // ---- hierarchy ----

        internal static List<Transform> RootList(GameObject go)
        {
            return go.standInScene == null ? null : go.standInScene.roots;
        }

        internal static void Reparent(Transform t, Transform p)
        {
            GameObject go = t.gameObject;
            bool was = go.activeInHierarchy;
            SceneData scene = t.root.gameObject.standInScene;
            if (t.parentT != null)
                RemoveRef(t.parentT.children, t);
            else if (go.standInScene != null)
                RemoveRef(go.standInScene.roots, t);
            if (p != null)
            {
                t.parentT = p;
                p.children.Add(t);
                go.standInScene = null;
            }
            else
            {
                t.parentT = null;
                go.standInScene = scene;
                if (scene != null)
                    scene.roots.Add(t);
            }
            bool now = go.activeInHierarchy;
            if (was != now)
                ActiveChanged(go, now);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(UnityEngine.Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<UnityEngine.Object, double>(obj, Time.standInTime + Math.Max(0f, delay)));
        }

        // At the frame's end: destroy what is due.
        internal static void ProcessDestroys()
        {
            if (pendingDestroy.Count == 0)
                return;
            List<UnityEngine.Object> due = new List<UnityEngine.Object>();
            double now = Time.standInTime + 1e-6;
            for (int i = 0; i < pendingDestroy.Count; i++)
                if (pendingDestroy[i].Value <= now)
                {
                    due.Add(pendingDestroy[i].Key);
                    pendingDestroy.RemoveAt(i--);
                }
            foreach (UnityEngine.Object o in due)
                DestroyNow(o);
        }

        internal static void DropDestroyed()
        {
            behaviours.RemoveAll(b => b.standInDestroyed);
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.standInDestroyed)
                return;
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
                DestroyComponent(c);
            else
            {
                obj.standInDestroyed = true;
                Host.RaiseDestroyed(obj);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (!go.standInAsset && go.activeInHierarchy)
                DeactivateTree(go);
            CallOnDestroy(go);
            if (go.standInDestroyed)
                return;
            Transform t = go.standInTransform;
            if (t.parentT != null)
                RemoveRef(t.parentT.children, t);
            else if (go.standInScene != null)
                RemoveRef(go.standInScene.roots, t);
            MarkDestroyed(go);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.standInDestroyed)
                {
                    Scheduler.StopAll(b);
                    Scheduler.CancelInvoke(b, null);
                    if (b.standInAwoken)
                    {
                        b.standInAwoken = false;
                        Messages.CallBehaviour(b, "OnDestroy", null, false);
                    }
                }
            foreach (Transform t in go.standInTransform.children.ToArray())
                CallOnDestroy(t.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform t in go.standInTransform.children.ToArray())
                MarkDestroyed(t.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c.standInDestroyed)
                    continue;
                c.StandInDetached();
                c.standInDestroyed = true;
                Host.RaiseDestroyed(c);
            }
            go.standInDestroyed = true;
            Host.RaiseDestroyed(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Disable(b);
                Scheduler.StopAll(b);
                Scheduler.CancelInvoke(b, null);
                if (b.standInAwoken)
                {
                    b.standInAwoken = false;
                    Messages.CallBehaviour(b, "OnDestroy", null, false);
                }
            }
            if (c.standInDestroyed)
                return;
            c.StandInDetached();
            if (c.gameObject != null)
                RemoveRef(c.gameObject.components, c);
            c.standInDestroyed = true;
            Host.RaiseDestroyed(c);
        }

        // ---- find ----

        internal static List<UnityEngine.Object> FindAll(Type type, bool firstOnly)
        {
            List<UnityEngine.Object> found = new List<UnityEngine.Object>();
            bool wantsGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (wantsGo && type == typeof(GameObject))
                    found.Add(go);
                else
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.standInDestroyed)
                            found.Add(c);
                if (firstOnly && found.Count > 0)
                    break;
            }
            return found;
        }
    }
}
