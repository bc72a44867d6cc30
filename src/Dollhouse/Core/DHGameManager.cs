/*
 * Drives the game's lifecycle as a scene singleton: it forwards Unity's Awake, Start, Update,
 * LateUpdate and OnDisable to every non-null entry of managers cast to IManager, and pumps a
 * TimedEventsDispatcher each frame. During Awake it resolves a static shared folder under the
 * persistent data path through a one-frame coroutine, then creates that folder and announces it
 * with onFoundPath. Start waits 2.6 seconds, marks the game started and feeds a synthetic resume
 * into OnApplicationPause. From then on, OnApplicationPause loads saved data through DHSharing
 * when the app comes back and saves it when the app goes away. ResetGame and DeleteSharing wipe
 * saved state, then reload the scene or quit.
 */
using UnityEngine;
using System.Linq;
using Dollhouse.Common;
using System.Collections;
using System.Collections.Generic;
using System.IO;


namespace Dollhouse.Core
{
    ///<summary>
    ///Game manager . canvas already instantiated
    ///</summary>
    [System.Serializable]
    [FastSerializer.IgnoreFastSerialize()]
    public class DHGameManager : MonoSingleton<DHGameManager>
    {
        #region Data members

        /// <summary>
        /// GameName is hashed into gameHash only during Awake, so changing it later does not update
        /// the hash.
        /// </summary>
        public string GameName = "default";
        public FrameworkPaths.SharedFolderType gameType;

        public GameObject fullscreen;

        public GameObject loadObject;

        public uint gameHash;

        public Camera gameCamera;

        public bool enableSharing;
        public bool enableSaving;

        /// <summary>
        /// Static, so the resolved path outlives scene reloads such as the one in ResetGame; Awake
        /// only looks it up again while the directory does not exist.
        /// </summary>
        static string sharedFolder;
        
        /// <summary>
        /// Holds the last value applied by OnApplicationPause after it inverts its argument, so it
        /// is true while the game is in the foreground.
        /// </summary>
        bool isPaused;
        /// <summary>
        /// Non-null only while LoadData runs; OnApplicationPause ignores every call until it is
        /// cleared.
        /// </summary>
        Coroutine loadingData;

        public System.Collections.Generic.Dictionary<System.Type, ScriptableObject> lists = new System.Collections.Generic.Dictionary<System.Type, ScriptableObject>();

        /// <summary>
        /// The order here is the order in which each Handle callback is dispatched; each entry is
        /// used through IManager.
        /// </summary>
        public System.Collections.Generic.List<ScriptableObject> managers = new System.Collections.Generic.List<ScriptableObject>();

        public DHGameManager.TimedEventsDispatcher eventsDispatcher = new DHGameManager.TimedEventsDispatcher();
        #endregion

        public static class FrameworkPaths
        {
            public enum SharedFolderType { mytown, mylittleprincess, freemium }
            const string GROUP = "group.";

            public static string GetSharingFolder(SharedFolderType type)
            {
                switch (type)
                {
                    // Every enum value takes this branch, and the value concatenates as its name,
                    // e.g. mytown gives "group.mytown".
                    default: return GROUP + type;
                }
            }

            public static string GetGamesPatternFolder(SharedFolderType type)
            {
                switch (type)
                {
                    // Search patterns with a wildcard suffix, e.g. folders whose names start with
                    // "mytown.".
                    case SharedFolderType.mytown: return "mytown.*";
                    case SharedFolderType.mylittleprincess: return "mylittleprincess.*";
                    case SharedFolderType.freemium: return "freemium.*";
                    default: return string.Empty;
                }
            }
        }

        public static string GetFormatedGameVersion()
        {
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Only the Build field is used: Build 6123 gives 6123/1000 - 6 = 0.123, formatted to
            // three decimals as "version: 0.123".
            return "version: "+(version.Build/1000.0f-6f).ToString("f3");
        }

        public static int GetBuildNumber()
        {
            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build;
        }

        #region Events

        ///<Summary>
        ///This is called when the applicaiton is focused
        ///</Summary> 
        public event Delegate focused;

        ///<Summary>
        ///This is called when the applicaiton is unfocused
        ///</Summary> 
        public event Delegate unfocused;

        ///<Summary>
        ///This is called when the applicaiton is reseted
        ///</Summary> 
        public event Delegate onBeforeReset;

        ///<Summary>
        ///This is called when the applicaiton found save path
        ///</Summary> 
        public event Delegate onFoundPath;
        #endregion
        #region Getters & Setters

        public string SharedFolder { get { return sharedFolder; } }

        public bool GameStarted { get; private set; }

        #endregion

        private delegate void StrDelegate(string str);

        static public bool IsLowEndDevice()
        {
            // systemMemorySize is in megabytes, so anything under 550 MB counts as low end.
            if (SystemInfo.systemMemorySize < 550)
            {
                UnityEngine.Debug.Log("##### This is a low end device!!!");
                return true;
            }
            return false;
        }

        public override void Awake()
        {
            base.Awake();

            if (loadObject != null)
            {
                loadObject.SetActive(false);
            }

            if (IsLowEndDevice())
            {
                // Low-memory devices neither save nor share, whatever the inspector says.
                enableSaving = enableSharing = false;
            }

            gameHash = DHUtilities.Hash(GameName);

            // Directory.Exists returns false for a null path, so the first launch always starts
            // the lookup.
            if(!Directory.Exists(sharedFolder))
                StartCoroutine(GetPath(ObtainedPathCallback));

            // Null slots are reported and skipped so they do not stop the other managers from
            // waking.
            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i] == null)
                {
                    Debug.LogError("Please reselect the manager in inspector tu update references!");
                    continue;
                }

                (managers[i] as IManager).HandleAwake();
            }
			LoadGameData.Instance.ReleaseInstance();
        }

        IEnumerator Start()
        {
            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i] == null) continue;
                (managers[i] as IManager).HandleStart();
            }

            // Managers get HandleStart before the delay; the loading overlay, GameStarted and the
            // first data load come only after it.
            yield return new WaitForSeconds(2.6f);

            if (loadObject != null)
            {
                loadObject.SetActive(true);
                Renderer renderer = loadObject.GetComponent<Renderer>();
                renderer.sortingLayerName = "L_DRAGGABLE";
                // 32767 is the highest sorting order, so the overlay draws above everything else
                // on L_DRAGGABLE.
                renderer.sortingOrder = 32767;
            }

            GameStarted = true;

            // Passing false acts as a resume: isPaused starts false, so the inverted value true
            // differs and the focused branch runs, firing focused and starting the first LoadData.
            OnApplicationPause(false);
        }

        void Update()
        {
            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i] == null) continue;
                (managers[i] as IManager).HandleUpdate();
            }
            eventsDispatcher.Update();
        }

        void LateUpdate()
        {
            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i] == null) continue;
                (managers[i] as IManager).HandleLateUpdate();
            }
        }

        void OnDisable()
        {
            for (int i = 0; i < managers.Count; ++i)
            {
                if (managers[i] == null) continue;
                (managers[i] as IManager).HandleDisable();
            }
        }

        /// <summary>
        /// Matches on exact runtime type, so a subclass of T is not returned; the first match wins,
        /// and default(T) is returned when none matches.
        /// </summary>
        public T GetManager<T>()
        {
            foreach (IManager manager in managers)
            {
                if (manager.GetType() == typeof(T))
                {
                    return (T)(object)manager;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Uses the same exact-type lookup, but obj is left unchanged when nothing matches, and the
        /// result reports whether it was set.
        /// </summary>
        public bool GetManager<T>(ref T obj)
        {
            foreach (IManager manager in managers)
            {
                if (manager.GetType() == typeof(T))
                {
                    obj = (T)(object)manager;
                    return true;
                }
            }
            return false;
        }

        IEnumerator GetPath(StrDelegate fct)
        {
            // Keeps the path up to and including "data", e.g. "/root/data/files" becomes
            // "/root/data"; the callback runs one frame later.
            string path = Application.persistentDataPath.Remove(Application.persistentDataPath.IndexOf("data/") + 4);
            yield return null;
            fct(path);
        }


        void ObtainedPathCallback(string returned)
        {
            // Creating this directory is what lets the wait loop in LoadData finish.
            DHGameManager.sharedFolder = Path.Combine(returned, DHGameManager.FrameworkPaths.GetSharingFolder(gameType));

            if (!Directory.Exists(sharedFolder))
            {
                Directory.CreateDirectory(sharedFolder);
            }

            if (onFoundPath != null)
            {
                onFoundPath(this);
            }

            // Sharing setup runs only after the folder exists and onFoundPath listeners have run.
            DHSharing.Instance.SetupSharing();
        }

        public void OnApplicationPause(bool pauseStatus)
        {
            // Calls made before Start finishes, or while a load is running, are dropped rather
            // than queued.
            if (loadingData != null || !GameStarted) { return; }

            // From here pauseStatus means "in foreground": true runs the load path, false runs the
            // save path, and nothing happens if it equals the stored state.
            pauseStatus = !pauseStatus;

            if (pauseStatus != isPaused)
            {
                if (pauseStatus == true)
                {
                    if (focused != null)
                    {
                        focused(this);
                    }
                    loadingData = StartCoroutine(LoadData());
                    if (ManagerSingleton<DHCameraManager>.Instance != null) ManagerSingleton<DHCameraManager>.Instance.SendRoomChangedEvent();
                }
                else
                {
                    if (unfocused != null)
                    {
                        unfocused(this);
                    }
                    if (ManagerSingleton<DHCameraManager>.Instance != null)
                    {
                        // Before saving, the camera is sent to the first entry of
                        // DHGeneralGameManager's rooms and rendered immediately, and the loading
                        // overlay is shown; LoadData hides the overlay again on the next resume.
                        ManagerSingleton<DHCameraManager>.Instance.GoToRoom(ManagerSingleton<DHGeneralGameManager>.Instance.rooms[0], 0.5f, 0f);
                        gameCamera.Render();
                    }
                    if (loadObject != null)
                    {
                        loadObject.SetActive(true);
                        Renderer renderer = loadObject.GetComponent<Renderer>();
                        renderer.sortingLayerName = "L_DRAGGABLE";
                        renderer.sortingOrder = 32767;
                    }
                    DHSharing.Instance.Save(this);
                }
                isPaused = pauseStatus;
            }
        }

        /// <summary>
        /// Order matters. Listeners run first: DHGeneralGameManager stores a RESET key in
        /// PlayerPrefs, which its HandleStart plays a sound for and deletes after the reload. Then
        /// saves are deleted, the last room is cleared and saved, and finally the active scene is
        /// reloaded.
        /// </summary>
        public void ResetGame()
        {
            if (onBeforeReset != null)
            {
                onBeforeReset(this);
            }
            ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("Reset");

            DHSharing.Instance.DeleteAllSavesOfGames();

            ManagerSingleton<DHSaveManager>.Instance.roomInformations.lastRoom = string.Empty;

            ManagerSingleton<DHSaveManager>.Instance.Save();

            
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Removes the whole shared folder recursively and quits; if the folder does not exist,
        /// nothing happens and the app keeps running.
        /// </summary>
        public void DeleteSharing()
        {
            string sharingFolder = SharedFolder;
            if(Directory.Exists(sharingFolder))
            {
                Debug.Log("DeleteSharing");
                Directory.Delete(sharingFolder, true);
                Application.Quit();
            }
        }

        IEnumerator LoadData()
        {
            // Waits until the scene is loaded and ObtainedPathCallback has created the shared
            // folder, then waits one extra frame before loading.
            while (!gameObject.scene.isLoaded || !Directory.Exists(sharedFolder))
            {
                yield return null;
            }

            yield return null;

            DHSharing.Instance.Load(this);

            if (loadObject != null)
            {
                loadObject.SetActive(false);
            }

            // Clearing the handle lets OnApplicationPause respond again.
            loadingData = null;
        }

        #region TimedCallbacks

        ///<Summary>
        ///It's used for calling some events all the time in the same interval
        ///</Summary> 
        [FastSerializer.IgnoreFastSerialize()]
        public class TimedEventsDispatcher
        {
            /// <summary>
            /// One repeating callback; lastTime holds the next due time, not the time of the last
            /// call.
            /// </summary>
            public class TimedEvent
            {
                public float delayBetwenCalls;

                public float lastTime;

                public Delegate Called;

                public TimedEvent()
                {

                }

                public void CallIfGood()
                {
                    // Fires on the first Update at or after the due time and reschedules from the
                    // current time, so a late frame delays every later call. The interval is read
                    // after the callback, so a change made inside the callback applies to the very
                    // next wait.
                    if (lastTime <= Time.time)
                    {
                        Called(this);
                        lastTime = Time.time + delayBetwenCalls;
                    }
                }
            }

            List<TimedEvent> events = new List<TimedEvent>();

            /// <summary>
            /// Indexes into events queued by RemoveTimedEvent; removal is deferred to the next
            /// Update so no entry disappears mid-iteration.
            /// </summary>
            List<int> toRemove = new List<int>();

            public TimedEventsDispatcher()
            {

            }

            /// <summary>
            /// With beginNow false, the first call is due delay seconds from now: delay 60 added at
            /// time 5 fires at 65. With beginNow true, lastTime is 0, so it fires on the next
            /// Update.
            /// </summary>
            public void AddTimedEvent(Delegate fct, float delay, bool beginNow = false)
            {
                events.Add(new TimedEvent() { delayBetwenCalls = delay, Called = fct, lastTime = (!beginNow ? (Time.time+delay) : 0) });
            }

            /// <summary>
            /// Marks only the first event whose delegate equals fct, and the same index is never
            /// queued twice.
            /// </summary>
            public void RemoveTimedEvent(Delegate fct)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    if (events[i].Called == fct)
                    {
                        if (!toRemove.Contains(i))
                        {
                            toRemove.Add(i);
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Changes only the first matching event's interval; the due time already scheduled is
            /// kept.
            /// </summary>
            public void SetTimedEventInterval(Delegate fct, float interval)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    if (events[i].Called == fct)
                    {
                        events[i].delayBetwenCalls = interval;
                        break;
                    }
                }
            }

            public float GetTimedEventInterval(Delegate fct)
            {
                for (int i = 0; i < events.Count; i++)
                {
                    if (events[i].Called == fct)
                    {
                        return events[i].delayBetwenCalls;
                    }
                }
                // -1 signals that no event uses fct.
                return -1;
            }

            internal void Update()
            {
                int c = toRemove.Count;
                if (c > 0)
                {
                    // Descending order keeps the queued indices valid during removal, e.g. queued
                    // 1 and 4 remove index 4 first, then 1.
                    if (c > 1)
                        toRemove.Sort((a, b) => { return b.CompareTo(a); });
                    // i stays at 0, so each pass removes the largest remaining index and drops it
                    // from the queue until c reaches zero.
                    for (int i = 0; c > 0;c--, i--, i++)
                    {
                        events.RemoveAt(toRemove[i]);
                        toRemove.RemoveAt(i);
                    }
                }
                // Pending removals happen before any calls, so an event removed earlier does not
                // fire again.
                for (int i = 0; i< events.Count; i++)
                {
                    events[i].CallIfGood();
                }
            }
        }
        #endregion
    }
}
