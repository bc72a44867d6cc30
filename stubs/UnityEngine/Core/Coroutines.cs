// Stand-in for UnityEngine's Coroutine and yield instructions (not Unity): what a coroutine may yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace StandIn
{
    // Anything a coroutine may wait on until it is done (WWW, AsyncOperation).
    internal interface IAsyncYield
    {
        bool IsDone { get; }
    }
}

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal UnityEngine.MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;      // set when started by name
        internal bool done;
        internal Coroutine parent;       // the coroutine that yielded this one as a nested IEnumerator
        internal int waitKind;           // StandIn.Scheduler.Wait*
        internal double resumeAt;        // game time for WaitForSeconds
        internal object waitOn;          // Coroutine, CustomYieldInstruction, IAsyncYield
        internal int lastStepFrame = -1;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }
}
