// Stand-in for the EventProcessor helper (not the original): actions queued from any thread run on the main thread in a later frame.
// The queue is drained from StandIn.Host.BeforeUpdate; an action queued while draining waits for the next frame.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EventProcessor
{
    static readonly EventProcessor Shared = new EventProcessor();

    readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

    public static EventProcessor instance { get { return Shared; } }

    public void QueueEvent(Action action)
    {
        if (action != null) queue.Enqueue(action);
    }

    [ModuleInitializer]
    internal static void Hook()
    {
        StandIn.Host.BeforeUpdate += Shared.Drain;
        StandIn.Host.Resetting += () => Shared.queue.Clear();
    }

    void Drain()
    {
        int n = queue.Count;
        for (int i = 0; i < n && queue.TryDequeue(out Action action); i++)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError("EventProcessor: " + e);
            }
        }
    }
}
