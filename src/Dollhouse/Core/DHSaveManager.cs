/*
 * Persists a fixed set of public data objects to two line-based files: one per game under the
 * shared folder, and one general file in the shared folder itself. Save uses reflection to find
 * public class fields tagged ManagerSave. It writes each one as a field-name line followed by a
 * JSON line, and the attribute's IsLocal flag picks the file. Load reads those pairs back and
 * overwrites the existing objects in place. The paths depend on DHGameManager's SharedFolder and
 * GameName, so the first Load waits for its onFoundPath event. After that, data is saved on
 * unfocus and disable and reloaded on focus.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Reflection;
using System;

namespace Dollhouse.Core
{
    [FastSerializer.IgnoreFastSerialize]
    public class DHSaveManager : ManagerSingleton<DHSaveManager>
    {
        /// <summary>
        /// Callback carrying a single int, used by the data classes' events.
        /// </summary>
        public delegate void Delegate(int value);

        #region Common Datas 
        [Serializable]
        public class CommonData
        {
            /// <summary>
            /// The event's backing field is excluded from serialization, so only data fields go to
            /// JSON.
            /// </summary>
            [field: NonSerialized]
            public event Delegate OnHeartsChaged;


            /// <summary>
            /// Public so JsonUtility writes it; loading sets this field directly and raises no
            /// OnHeartsChaged.
            /// </summary>
            public int _hearts;
            public int Hearts
            {
                get
                {
                    return _hearts;
                }
                set
                {
                    // Every assignment raises the event with the new value, even when the value is
                    // unchanged.
                    _hearts = value;

                    if (OnHeartsChaged != null)
                        OnHeartsChaged(_hearts);
                }
            }
            public int lastReset;
        }



        [Serializable]
        public class DailyGifts
        {
            public int currentWeekDay;
            public long lastYearDay;

            [field: NonSerialized]
            public event Delegate OnNewDay;

            public void CollectDay()
            {
                // currentWeekDay only counts up here and never wraps.
                currentWeekDay++;
                // Stored through DateTime.ToBinary so it fits a long field that JsonUtility can
                // save.
                lastYearDay = DateTime.Now.ToBinary();
            }

            public bool IsNewDay()
            {
                // 0 means never collected. TimeSpan.Days counts whole 24-hour spans, not calendar
                // days: after a collection at 23:00, a check at 08:00 the next morning gives 0 and
                // false, and one at 23:00 gives 1 and true.
                if (lastYearDay == 0 || DateTime.Now.Subtract(DateTime.FromBinary(lastYearDay)).Days >= 1)
                {
                    // Raised on every call that returns true, not only on the first call of each
                    // day.
                    if (OnNewDay != null)
                        OnNewDay(currentWeekDay);
                    return true;
                }
                return false;
            }
        }

        [Serializable]
        public class UpdateInformations
        {
            public List<int> recievedGameUpdates;
            public string gameName = string.Empty;
            public int lastReset;

            public UpdateInformations()
            {
                recievedGameUpdates = new List<int>();
            }

            /// <summary>
            /// Records the running build and saves at once.
            /// </summary>
            public void AddCurrentGameVersion()
            {
                recievedGameUpdates.Add(DHGameManager.GetBuildNumber());
                ManagerSingleton<DHSaveManager>.Instance.Save();
            }

            private void CheckVersioning()
            {
                // An empty history is seeded with the running build, so LatestGameBuild never
                // indexes an empty list.
                if (recievedGameUpdates.Count == 0)
                    AddCurrentGameVersion();
            }

            public int LatestGameBuild()
            {
                CheckVersioning();
                return recievedGameUpdates[recievedGameUpdates.Count - 1];
            }

            public bool IsNewInstall()
            {
                // True when the running build is newer than the last recorded one, e.g. recorded
                // 41 and running 42; a first call on an empty history records the running build
                // and returns false.
                return DHGameManager.GetBuildNumber() > LatestGameBuild();
            }
        }

        public class RoomInformations
        {
            public float lastRoomPosition;
            public string lastRoom = string.Empty;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Set in HandleStart; HandleFocus checks it before loading.
        /// </summary>
        private bool started = false;
        #endregion

        #region Public Fields
        public const string FILENAME = "Save.json";
        /// <summary>
        /// NonSerialized keeps these out of Unity's serialization of the manager itself;
        /// ManagerSave(false) sends commonData to the general file, while the three fields marked
        /// true go to the per-game file.
        /// </summary>
        [NonSerialized, ManagerSave(false)]
        public CommonData commonData = new CommonData();
        [NonSerialized, ManagerSave(true)]
        public DailyGifts dailyGifts = new DailyGifts();
        [NonSerialized, ManagerSave(true)]
        public UpdateInformations versioning = new UpdateInformations();
        [NonSerialized, ManagerSave(true)]
        public RoomInformations roomInformations = new RoomInformations();
        #endregion

        /// <summary>
        /// Gets the local save path, creating the game folder if needed.
        /// </summary>
        public static string LocalPath()
        {
            string path = string.Empty;
            path = MonoSingleton<DHGameManager>.Instance.SharedFolder;
            // e.g. SharedFolder /data/shared and GameName GameA give /data/shared/GameA/Save.json,
            // and the game folder is created as a side effect.
            string fullPath = path + "/" + MonoSingleton<DHGameManager>.Instance.GameName;
            if (!Directory.Exists(fullPath))
                Directory.CreateDirectory(fullPath);
            fullPath = fullPath + "/" + FILENAME;
            return fullPath;
        }
        /// <summary>
        /// Gets the general path so girl name can change and stay the same save
        /// </summary>
        /// <returns>The general path.</returns>
        public static string GeneralPath()
        {
            // The parent of the file's folder is the shared folder, so the example above gives
            // /data/shared/Save.json, the same for every game name.
            return Path.Combine(Directory.GetParent(LocalPath()).Parent.FullName, FILENAME);
        }
        /// <summary>
        /// Determines whether this instance saved exists.
        /// </summary>
        /// <returns><c>true</c> if this instance saved exists; otherwise, <c>false</c>.</returns>
        public static bool SaveExists()
        {
            return File.Exists(LocalPath());
        }
        /// <summary>
        /// Creates the save.
        /// </summary>
        public static void CreateSave()
        {
            // Creates an empty file and closes the handle right away so that Save can write to it.
            File.Create(LocalPath()).Close();
        }
        /// <summary>
        /// Deletes the save.
        /// </summary>
        public static void DeleteSave()
        {
            File.Delete(LocalPath());
        }
        /// <summary>
        /// Testing purposes
        /// </summary>
        public void DeleteAllSavesOfGames()
        {
            // Lists every file under the shared folder recursively, across all game folders.
            string[] files = System.IO.Directory.GetFiles(MonoSingleton<DHGameManager>.Instance.SharedFolder, "*", System.IO.SearchOption.AllDirectories);
            foreach (string f in files)
            {
                // Files ending in Save.json are kept and every other file is deleted.
                if (f.EndsWith(FILENAME)) continue;
                try
                {
                    File.Delete(f);
                }//EndTry
                catch (Exception e)
                {
                    // A failing file is logged, and the loop continues with the rest.
                    Debug.LogError("Error while deleting all datas" + e.Message + "\n" + e.StackTrace);
                }//Catch
            }
        }
        /// <summary>
        /// Load this instance.
        /// </summary>
        public void Load()
        {
            // With no local save yet, the current defaults are written instead of loaded.
            if (!SaveExists())
            {
                Save();
                return;
            }

            // Both files hold alternating lines: a field name, then that field's JSON.
            var localSave     = new List<string>(File.ReadAllLines(LocalPath()));
            var generalSave   = new List<string>(File.ReadAllLines(GeneralPath()));
            var currentType   = GetType();

            for (int i = 0; i < localSave.Count; i += 2)
            {
                // Names that match no public field are skipped.
                var fieldInstance = currentType.GetField(localSave[i]);

                // FromJsonOverwrite fills the existing object rather than replacing the field, so
                // its event subscribers are kept.
                if (fieldInstance != null)
                    JsonUtility.FromJsonOverwrite(localSave[i + 1], fieldInstance.GetValue(this));
            }

            // The general file is applied second.
            for (int i = 0; i < generalSave.Count; i += 2)
            {
                var fieldInstance = currentType.GetField(generalSave[i]);
 
                if (fieldInstance != null)
                    JsonUtility.FromJsonOverwrite(generalSave[i + 1], fieldInstance.GetValue(this));     
            }

        }
        /// <summary>
        /// Save this instance.
        /// </summary>
        public void Save()
        {
            if(!SaveExists())
            {
                CreateSave();
            }
            List<string> localContent = new List<string>();
            List<string> generalContent = new List<string>();

            // GetFields with no flags returns only public fields.
            FieldInfo[] fields = typeof(DHSaveManager).GetFields();
            //loop on all the public DHSaveManager fields to keep track of all saved infos
            foreach (FieldInfo f in fields)
            {
                //if the field has the manager save attribute
                if (System.Attribute.IsDefined(f, typeof(ManagerSaveAttribute)) && f.FieldType.IsClass)
                {
                    var empty = System.Attribute.GetCustomAttribute(f, typeof(ManagerSaveAttribute));

                    ManagerSaveAttribute save = (ManagerSaveAttribute)empty;
                    // A null field is replaced with a new instance from its parameterless
                    // constructor so it can be serialized.
                    if (f.GetValue(this) == null)
                    {
                        f.SetValue(this, Activator.CreateInstance(f.FieldType));
                    }
                    // IsLocal picks the destination file.
                    if (save.IsLocal)
                    {
                        localContent.Add(f.Name);
                        localContent.Add(JsonUtility.ToJson(f.GetValue(this)));
                    }
                    else
                    {
                        generalContent.Add(f.Name);
                        generalContent.Add(JsonUtility.ToJson(f.GetValue(this)));
                    }
                }
            }

            // Both files are fully rewritten each time.
            File.WriteAllLines(LocalPath(), localContent.ToArray());
            File.WriteAllLines(GeneralPath(), generalContent.ToArray());
        }

        public override void HandleDisable()
        {
            // Saves whenever the manager is disabled.
            Save();
        }

        public override void HandleStart()
        {
            started = true;
            // Focus handlers are hooked here, after Awake.
            MonoSingleton<DHGameManager>.Instance.focused += HandleFocus;
            MonoSingleton<DHGameManager>.Instance.unfocused += HandleUnfocus;
        }

        private void HandleUnfocus(object sender)
        {
            Save();
        }

        private void HandleFocus(object sender)
        {
            // Loading on focus happens only once Start has run.
            if(started)
            {
                Load();
            }
        }

        public override void HandleAwake()
        {
            base.HandleAwake();
            // Load is deferred until the game manager reports its path, because LocalPath depends
            // on SharedFolder and GameName.
            MonoSingleton<DHGameManager>.Instance.onFoundPath += HandlePathFound;
        }

        private void HandlePathFound(object sender)
        {
            // Unsubscribes first, so this handler runs only once.
            MonoSingleton<DHGameManager>.Instance.onFoundPath -= HandlePathFound;
            Load();
            // Stamps the per-game versioning data with the current game name and the general
            // lastReset, then writes both files.
            versioning.gameName = MonoSingleton<DHGameManager>.Instance.GameName;
            versioning.lastReset = commonData.lastReset;
            Save();
        }
    }
}
