// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (not Unity): a small model of the device's Java side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string javaClass;
        internal readonly object payload;   // the package of an Intent/PackageInfo, the items of a List

        internal AndroidJavaObject(string javaClass, object payload)
        {
            this.javaClass = javaClass;
            this.payload = payload;
        }

        public void Call(string methodName, params object[] args)
        {
            StandIn.AndroidDevice.Call(this, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return As<ReturnType>(StandIn.AndroidDevice.Call(this, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            StandIn.AndroidDevice.CallStatic(javaClass, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return As<ReturnType>(StandIn.AndroidDevice.CallStatic(javaClass, methodName, args));
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return As<FieldType>(StandIn.AndroidDevice.Get(this, fieldName));
        }

        public void Dispose() { }   // the stand-in holds no Java reference

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return As<FieldType>(StandIn.AndroidDevice.GetStatic(javaClass, fieldName));
        }

        // Java null becomes default(T); numbers and booleans convert as JNI would.
        static T As<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T t)
                return t;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
            StandIn.AndroidDevice.FindClass(className);
        }
    }
}

namespace StandIn
{
    // The "device": the Unity player activity, its package manager with this game and the packages that
    // STANDIN_PACKAGES names (comma-separated) installed, and the permission plugin, which grants what is
    // asked, keeps it in the data folder and answers on the next frame.
    internal static class AndroidDevice
    {
        const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        const string PermissionPlugin = "com.software.zalmera.frameworkandroidplugin.PermissionHandling";
        // The object the permission plugin answers on (the game makes it under this name).
        const string PermissionCallbackObject = "FrameworkAndroidPluginInterfaceObject";

        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string PackageManager = "android.content.pm.PackageManager";
        const string JavaList = "java.util.List";
        const string PackageInfo = "android.content.pm.PackageInfo";
        const string Intent = "android.content.Intent";

        static HashSet<string> granted;

        static string GrantedFile { get { return Path.Combine(Settings.DataRoot, "permissions.txt"); } }

        // the granted permissions, one a line in DATA/permissions.txt
        static HashSet<string> Granted
        {
            get
            {
                if (granted == null)
                    granted = new HashSet<string>(File.Exists(GrantedFile) ? File.ReadAllLines(GrantedFile) : new string[0]);
                return granted;
            }
        }

        // this game and the packages that STANDIN_PACKAGES names
        static List<string> Installed()
        {
            List<string> packages = new List<string> { Settings.Identifier };
            string others = Environment.GetEnvironmentVariable("STANDIN_PACKAGES");
            if (!string.IsNullOrEmpty(others))
                packages.AddRange(others.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            return packages;
        }

        internal static void Reset()
        {
            granted = null;
        }

        internal static void FindClass(string className)
        {
            // Failures here and in the methods below throw a plain Exception carrying the Java
            // message, where Unity throws AndroidJavaException, so catch blocks written for that
            // type don't see them.
            if (className != UnityPlayer && className != PermissionPlugin)
                throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        internal static object GetStatic(string className, string field)
        {
            if (className == UnityPlayer && field == "currentActivity")
                return new AndroidJavaObject(Activity, null);
            throw new Exception("java.lang.NoSuchFieldError: no static field with name='" + field + "' in class " + className);
        }

        internal static object Get(AndroidJavaObject obj, string field)
        {
            if (obj.javaClass == PackageInfo && field == "packageName")
                return (string)obj.payload;
            throw new Exception("java.lang.NoSuchFieldError: no field with name='" + field + "' in class " + obj.javaClass);
        }

        internal static object CallStatic(string className, string method, object[] args)
        {
            if (className == PermissionPlugin)
            {
                string permission = Arg<string>(args, 0);
                switch (method)
                {
                    case "hasPermission":
                        return Granted.Contains(permission);
                    case "isBlocked":
                        return false;
                    case "requestPermission":
                        MediaClock.Queue(() => Grant(permission));
                        return null;
                }
            }
            throw new Exception("java.lang.NoSuchMethodError: no static method with name='" + method + "' in class " + className);
        }

        internal static object Call(AndroidJavaObject obj, string method, object[] args)
        {
            switch (obj.javaClass + "." + method)
            {
                case Activity + ".getPackageManager":
                    return new AndroidJavaObject(PackageManager, null);
                case Activity + ".getPackageName":
                    return Settings.Identifier;
                case Activity + ".startActivity":
                    var intent = Arg<AndroidJavaObject>(args, 0);
                    if (intent == null)
                        throw new Exception("java.lang.NullPointerException: startActivity with a null Intent");
                    // Nothing is launched: the Intent's package is only written to the console.
                    Console.WriteLine("[android] startActivity " + intent.payload);
                    return null;
                case PackageManager + ".getInstalledPackages":
                    return new AndroidJavaObject(JavaList, Installed().Select(p => (object)new AndroidJavaObject(PackageInfo, p)).ToList());
                case PackageManager + ".getInstallerPackageName":
                    return null;   // not installed from a store
                case PackageManager + ".getLaunchIntentForPackage":
                    string package = Arg<string>(args, 0);
                    return Installed().Contains(package) ? new AndroidJavaObject(Intent, package) : null;
                case JavaList + ".size":
                    return ((List<object>)obj.payload).Count;
                case JavaList + ".get":
                    var items = (List<object>)obj.payload;
                    int i = Arg<int>(args, 0);
                    if (i < 0 || i >= items.Count)
                        throw new Exception("java.lang.IndexOutOfBoundsException: Index: " + i + ", Size: " + items.Count);
                    return items[i];
            }
            throw new Exception("java.lang.NoSuchMethodError: no method with name='" + method + "' in class " + obj.javaClass);
        }

        static void Grant(string permission)
        {
            Granted.Add(permission);
            Directory.CreateDirectory(Settings.DataRoot);
            File.WriteAllLines(GrantedFile, Granted);
            var target = Host.AllGameObjects().FirstOrDefault(g => g != null && g.name == PermissionCallbackObject);
            if (target != null)
                target.SendMessage("PermissionRequestResult", "1");
        }

        static T Arg<T>(object[] args, int index)
        {
            // A missing or null argument becomes default(T) instead of failing, where Unity looks
            // the Java method up by the arguments given and a call with too few finds no method.
            if (args == null || index >= args.Length || args[index] == null)
                return default(T);
            return args[index] is T t ? t : (T)Convert.ChangeType(args[index], typeof(T));
        }
    }
}
