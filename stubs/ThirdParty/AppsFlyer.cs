// Stand-in for the AppsFlyer SDK's static AppsFlyer class (not AppsFlyer): no attribution server, so a conversion-data request is answered with the error callback.
// The callback is sent, as the SDK does, by method name to the active GameObject of the given name, in the
// next frame (from StandIn.Host.BeforeUpdate).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class AppsFlyer
{
    static string devKey;
    static string appId;
    static string customerUserId;
    static readonly List<Action> Pending = new List<Action>();

    [ModuleInitializer]
    internal static void Hook()
    {
        StandIn.Host.BeforeUpdate += Deliver;
        StandIn.Host.Resetting += () =>
        {
            lock (Pending) Pending.Clear();
        };
    }

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
    }

    public static void init(string key)
    {
        if (!string.IsNullOrEmpty(key)) appId = key;
        Console.WriteLine("[appsflyer] init " + (appId ?? ""));
    }

    public static void setAppID(string id)
    {
        appId = id;
    }

    public static void setCustomerUserID(string id)
    {
        customerUserId = id;
    }

    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        lock (Pending)
        {
            Pending.Add(() => Send(callbackObject, callbackFailedMethod, "no answer from the attribution server (stand-in)"));
        }
    }

    static void Deliver()
    {
        Action[] due;
        lock (Pending)
        {
            due = Pending.ToArray();
            Pending.Clear();
        }
        foreach (Action a in due) a();
    }

    static void Send(string objectName, string method, string message)
    {
        foreach (GameObject go in StandIn.Host.AllGameObjects())
        {
            if (go != null && go.name == objectName && go.activeInHierarchy)
            {
                StandIn.Host.SendMessageTo(go, method, message);
                return;
            }
        }
    }
}
