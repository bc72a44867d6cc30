// Stand-in for the native app-store plugin (SingletonNativeAppStore<T>, AppstoreHandler; not the original): a device without a store app; it opens nothing and says so.
using System;

public class SingletonNativeAppStore<T> where T : class, new()
{
    static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = new T()); }
    }
}

public class AppstoreHandler : SingletonNativeAppStore<AppstoreHandler>
{
    public void openAppInStore(string appID)
    {
        Console.WriteLine("[store] open app " + appID + ": no store on this device, nothing opened");
    }
}
