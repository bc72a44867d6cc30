// Stand-in for UnityEngine's MonoBehaviour (not Unity): script base with coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // lifecycle state kept by StandIn.Lifecycle
        internal bool standInAwoken;
        internal bool standInEnableCalled;
        internal bool standInStarted;
        internal readonly List<Coroutine> standInCoroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        internal override void StandInEnabledChanged() { StandIn.Lifecycle.BehaviourEnabledChanged(this); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StandIn.Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = StandIn.Messages.Call(this, methodName, value, true, out bool found);
            if (!found)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StandIn.Scheduler.Start(this, r as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { StandIn.Scheduler.Stop(this, c => ReferenceEquals(c.routine, routine)); }

        public void StopCoroutine(Coroutine routine) { StandIn.Scheduler.Stop(this, c => ReferenceEquals(c, routine)); }

        public void StopCoroutine(string methodName) { StandIn.Scheduler.Stop(this, c => c.methodName == methodName); }

        public void StopAllCoroutines() { StandIn.Scheduler.Stop(this, c => true); }

        // ---- invoke ----

        public void Invoke(string methodName, float time) { StandIn.Scheduler.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            StandIn.Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { StandIn.Scheduler.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { StandIn.Scheduler.CancelInvoke(this, methodName); }

        public bool IsInvoking() { return StandIn.Scheduler.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return StandIn.Scheduler.IsInvoking(this, methodName); }
    }
}
