// Stand-in helper (not Unity): advances the sound, animation and particle stand-ins once a frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace StandIn
{
    // Components that need a per-frame look (time advance, enable/disable edges) register here
    // from StandInAttached; the host calls Tick after LateUpdate.
    internal interface IMediaTickable
    {
        // False once the component is gone: it is then dropped from the list.
        bool MediaTick();
    }

    internal static class MediaClock
    {
        static readonly List<IMediaTickable> items = new List<IMediaTickable>();
        static readonly List<Action> nextFrame = new List<Action>();

        [ModuleInitializer]
        internal static void Init()
        {
            Host.AfterLateUpdate += Tick;
            Host.BeforeUpdate += RunQueued;
            Host.Resetting += Reset;
        }

        internal static void Add(IMediaTickable item)
        {
            if (!items.Contains(item))
                items.Add(item);
        }

        internal static void Remove(IMediaTickable item)
        {
            items.Remove(item);
        }

        // Work that the "device" does at the start of the next frame (e.g. Java answers).
        internal static void Queue(Action action)
        {
            nextFrame.Add(action);
        }

        // For Host.Reset (tests): drops queued device answers and the device/listener state.
        internal static void Reset()
        {
            nextFrame.Clear();
            AndroidDevice.Reset();
            UnityEngine.AudioListener.volume = 1f;
            UnityEngine.AudioListener.pause = false;
        }

        static void RunQueued()
        {
            if (nextFrame.Count == 0)
                return;
            var run = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in run)
                a();
        }

        static void Tick()
        {
            // A copy: a tick may destroy objects or add new components.
            var run = items.ToArray();
            foreach (var item in run)
            {
                if (!item.MediaTick())
                    items.Remove(item);
            }
        }
    }
}
