// Stand-in for MovementEffects (MEC) Timing (not MEC): coroutines of IEnumerator<float> run on the engine's frames.
// A coroutine runs its first step at once; a yielded float is the Time.time at which it resumes (0, or any
// past time, resumes next frame). Update-segment coroutines step at the end of StandIn.Host.BeforeUpdate
// (just before the Update calls), LateUpdate-segment ones from StandIn.Host.AfterLateUpdate. They are not
// tied to any object: only KillCoroutines or running out stops them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MovementEffects
{
    public enum Segment
    {
        Update,
        LateUpdate
    }

    public static class Timing
    {
        sealed class Routine
        {
            internal IEnumerator<float> Body;
            internal string Tag;
            internal float ResumeAt;
            internal int LastFrame;
            internal bool Dead;
        }

        static readonly List<Routine> UpdateRoutines = new List<Routine>();
        static readonly List<Routine> LateRoutines = new List<Routine>();

        [ModuleInitializer]
        internal static void Hook()
        {
            StandIn.Host.BeforeUpdate += FirstFrame;
            StandIn.Host.AfterLateUpdate += StepLate;
            StandIn.Host.Resetting += () =>
            {
                UpdateRoutines.Clear();
                LateRoutines.Clear();
            };
        }

        // On the first frame the Update segment moves to the end of BeforeUpdate, after the physics step and
        // UI dispatch that other parts hook there at start-up, so it runs as close to Update as it can.
        static void FirstFrame()
        {
            StandIn.Host.BeforeUpdate -= FirstFrame;
            StandIn.Host.BeforeUpdate += StepUpdate;
            StepUpdate();
        }

        static void StepUpdate() { Step(UpdateRoutines); }
        static void StepLate() { Step(LateRoutines); }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update, null);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            return RunCoroutine(coroutine, Segment.Update, tag);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag = null)
        {
            if (coroutine == null) return null;
            var r = new Routine { Body = coroutine, Tag = tag };
            (segment == Segment.LateUpdate ? LateRoutines : UpdateRoutines).Add(r);
            Advance(r);
            return coroutine;
        }

        /// <summary>Stops every coroutine with this tag; returns how many.</summary>
        public static int KillCoroutines(string tag)
        {
            int n = 0;
            foreach (List<Routine> list in new[] { UpdateRoutines, LateRoutines })
            {
                foreach (Routine r in list)
                {
                    if (!r.Dead && r.Tag == tag)
                    {
                        r.Dead = true;
                        n++;
                    }
                }
                list.RemoveAll(r => r.Dead);
            }
            return n;
        }

        /// <summary>Yield this to resume after that many seconds of game time.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        static void Step(List<Routine> list)
        {
            foreach (Routine r in list.ToArray())
            {
                if (r.Dead || r.LastFrame == StandIn.Host.Frame || Time.time < r.ResumeAt) continue;
                Advance(r);
            }
            list.RemoveAll(r => r.Dead);
        }

        static void Advance(Routine r)
        {
            r.LastFrame = StandIn.Host.Frame;
            try
            {
                if (r.Body.MoveNext()) r.ResumeAt = r.Body.Current;
                else r.Dead = true;
            }
            catch (Exception e)
            {
                r.Dead = true;
                Debug.LogError("MEC stand-in: coroutine " + (r.Tag ?? "") + " failed: " + e);
            }
        }
    }
}
