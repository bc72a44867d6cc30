// Stand-in engine helper (not Unity): runs coroutines (every yield kind) and Invoke/InvokeRepeating calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Scheduler
    {
        internal const int WaitFrame = 0, WaitTime = 1, WaitEndOfFrame = 2, WaitCustom = 3, WaitRoutine = 4, WaitAsync = 5;

        static readonly List<Coroutine> running = new List<Coroutine>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float repeat;   // < 0: once
            public bool cancelled;
        }

        static readonly List<Invocation> invokes = new List<Invocation>();

        internal static void Reset()
        {
            running.Clear();
            invokes.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine gives null here and logs nothing, whereas Unity's StartCoroutine
            // throws a NullReferenceException for a null routine.
            if (routine == null)
                return null;
            if (owner.standInDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            owner.standInCoroutines.Add(c);
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastStepFrame = Time.standInFrame;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.done)
                return;
            if (!more)
            {
                Finish(c);
                // whoever waits on this one goes on at once
                foreach (Coroutine w in running.ToArray())
                    if (!w.done && w.waitKind == WaitRoutine && ReferenceEquals(w.waitOn, c) && !w.owner.standInDestroyed)
                        Step(w);
                return;
            }
            object y = c.routine.Current;
            c.waitOn = null;
            if (y == null)
                c.waitKind = WaitFrame;
            else if (y is WaitForSeconds w)
            {
                c.waitKind = WaitTime;
                c.resumeAt = Time.standInTime + w.seconds;
            }
            else if (y is WaitForEndOfFrame)
                c.waitKind = WaitEndOfFrame;
            else if (y is IAsyncYield)
            {
                c.waitKind = WaitAsync;
                c.waitOn = y;
            }
            else if (y is CustomYieldInstruction)
            {
                c.waitKind = WaitCustom;
                c.waitOn = y;
            }
            else if (y is Coroutine other)
            {
                c.waitKind = WaitRoutine;
                c.waitOn = other;
            }
            else if (y is IEnumerator nested)
            {
                Coroutine child = new Coroutine { owner = c.owner, routine = nested, parent = c };
                c.owner.standInCoroutines.Add(child);
                running.Add(child);
                c.waitKind = WaitRoutine;
                c.waitOn = child;
                Step(child);
            }
            else
                c.waitKind = WaitFrame;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.standInCoroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitKind)
            {
                case WaitFrame:
                    return true;
                case WaitTime:
                    return Time.standInTime + 1e-5 >= c.resumeAt;
                case WaitEndOfFrame:
                    return false;
                case WaitCustom:
                    return !((CustomYieldInstruction)c.waitOn).keepWaiting;
                case WaitRoutine:
                    return ((Coroutine)c.waitOn).done;
                case WaitAsync:
                    return ((IAsyncYield)c.waitOn).IsDone;
            }
            return true;
        }

        // After Update: every coroutine whose wait is over goes on (once a frame).
        internal static void RunCoroutines()
        {
            running.RemoveAll(c => c.done);
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.lastStepFrame >= Time.standInFrame)
                    continue;
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready)
                    Step(c);
            }
        }

        // After LateUpdate: the coroutines waiting for the end of the frame.
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.waitKind == WaitEndOfFrame)
                {
                    c.waitKind = WaitFrame;
                    Step(c);
                }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in owner.standInCoroutines.ToArray())
                if (!c.done && which(c))
                    Kill(c);
        }

        static void Kill(Coroutine c)
        {
            Finish(c);
            // a nested routine goes with the one that waits on it
            if (c.waitKind == WaitRoutine && c.waitOn is Coroutine child && ReferenceEquals(child.parent, c) && !child.done)
                Kill(child);
        }

        internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (owner.standInDestroyed)
                return;
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.standInTime + Math.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (Invocation i in invokes)
                if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method))
                    i.cancelled = true;
            invokes.RemoveAll(i => i.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Invocation i in invokes)
                if (!i.cancelled && ReferenceEquals(i.owner, owner) && (method == null || i.method == method))
                    return true;
            return false;
        }

        // Before Update: the calls that are due, in time order.
        internal static void RunInvokes()
        {
            double now = Time.standInTime + 1e-5;
            List<Invocation> due = new List<Invocation>();
            foreach (Invocation i in invokes)
                if (!i.cancelled && i.at <= now)
                    due.Add(i);
            due.Sort((a, b) => a.at.CompareTo(b.at));
            foreach (Invocation i in due)
            {
                if (i.cancelled)
                    continue;
                if (i.owner.standInDestroyed)
                {
                    i.cancelled = true;
                    continue;
                }
                if (i.repeat > 0f)
                    i.at += i.repeat;
                else
                    i.cancelled = true;
                Messages.Call(i.owner, i.method, null, false, out bool found);
                if (!found)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }
}
