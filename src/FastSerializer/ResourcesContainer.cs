/*
 * Scene-wide registry that maps uint hashes to resources. Local references are Unity objects
 * assigned in the inspector and turned into two-way dictionaries in Awake. External references map
 * hashes to file paths and are persisted as JSON in RES.json under the game manager's shared
 * folder through Save and Load. Each list keeps a serialized array or list for JsonUtility and a
 * dictionary for lookups, so the matching conversion must run after loading and before saving.
 */
using UnityEngine;
using System.Collections.Generic;
using Dollhouse.Core;
using System.IO;
using System;

namespace FastSerializer
{

    [IgnoreFastSerialize]
    public class ResourcesContainer : MonoBehaviour
    {
        static ResourcesContainer instance;
		public const string FILE_NAME = "RES.json";
		public string FilePath { get { return Path.Combine(MonoSingleton<DHGameManager>.Instance.SharedFolder, FILE_NAME); } }

		public static ResourcesContainer Instance
		{
			get
			{
				// Falls back to searching the scene when accessed before any Awake has set the
				// instance; the result is null if none exists.
				if (instance == null)
					instance = FindObjectOfType<ResourcesContainer>();
				return instance;
			}
			set
			{
				instance = value;
			}
		}
		[NonSerialized]
        public ExternalResourcesList externalReferences = new ExternalResourcesList();
        public LocalResourcesList localReferences = new LocalResourcesList();

        void Awake()
        {

            Instance = this;
			localReferences.ListToDictionary();

		}

        public void Save()
        {
            try
            {
                // The dictionary is copied into the serialized array first, because JsonUtility
                // writes only the array.
                externalReferences.SaveDictionary();
                string json = JsonUtility.ToJson(externalReferences);
                File.WriteAllText(FilePath, json);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        public void Load()
        {
            if (File.Exists(FilePath))
            {
                try
                {
                    string json = File.ReadAllText(FilePath);
                    // An empty file leaves the current external references unchanged, while a
                    // missing file resets them to an empty list.
                    if (json.Length > 0)
                    {
                        // Replaces the whole list; its dictionary stays empty until
                        // GenerateDictionary rebuilds it from referencesArray.
                        externalReferences = JsonUtility.FromJson<ExternalResourcesList>(json);
                        externalReferences.GenerateDictionary();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
            else
                externalReferences = new ExternalResourcesList();
        }


        [Serializable, IgnoreFastSerialize]
        public class ExternalResourcesList
        {
            [Serializable, IgnoreFastSerialize]
            public class ObjectReference
            {
                public uint hash;
                public string path;
            }
            [SerializeField]
            ObjectReference[] referencesArray;
            /// <summary>
            /// Only AddResourceToExternalTable takes this lock; the other members read and change
            /// the dictionary without it.
            /// </summary>
            object lockObj = new object();
            Dictionary<uint, ObjectReference> referencesDictionary = new Dictionary<uint, ObjectReference>();
            public void AddResourceToExternalTable(string path, uint hash)
            {
				lock (lockObj)
				{
					// Paths are stored in full form. When a hash is already present, the first
					// path is kept and the new one only triggers a warning.
					path = Path.GetFullPath(path);
					if (!referencesDictionary.ContainsKey(hash))
					{
						ObjectReference reference = new ObjectReference
						{
							hash = hash,
							path = path
						};
						referencesDictionary.Add(reference.hash, reference);
					}
					else
						Debug.LogWarning("Hash already exists.Ignoring(" + path + ")");
				}
            }

            public ObjectReference GetResource(uint hash)
            {
				ObjectReference retValue;

				if (referencesDictionary.TryGetValue(hash, out retValue))
                {
                    // An entry whose file no longer exists is removed on lookup and returned as
                    // null, so later ResourceExists calls for that hash return false.
                    if (File.Exists(retValue.path))
                        return retValue;
                    else
                    {
                        referencesDictionary.Remove(retValue.hash);
                        Debug.LogWarning("Invalid reference found.Removing from list (" + retValue.path + ")");
                    }
                        
                }
                return null;
            }

            public bool ResourceExists(uint hash)
            {
                if (referencesDictionary.ContainsKey(hash))
                    return true;
                return false;
            }

			public void GenerateDictionary()
			{
				referencesDictionary.Clear();

				foreach (var ObjectReference in referencesArray)
				{
					referencesDictionary.Add(ObjectReference.hash, ObjectReference);
				}
			}

            public void SaveDictionary()
            {
                referencesArray = new ObjectReference[referencesDictionary.Count];
				int j = 0;
                foreach (var ObjectReference in referencesDictionary)
                {
                    referencesArray[j] = ObjectReference.Value;
					j++;
                }
            }


        }



        [Serializable, IgnoreFastSerialize]
        public class LocalResourcesList
        {
            [Serializable, IgnoreFastSerialize]
            public class LevelObjectReference
            {
                public UnityEngine.Object reference;
                public uint hash;
            }
            [SerializeField]
            List<LevelObjectReference> resourcesList = new List<LevelObjectReference>();
            /// <summary>
            /// Both maps are filled only by ListToDictionary: hashToObject serves GetReference and
            /// ContainsHash, and objectToHash serves GetHash.
            /// </summary>
            public Dictionary<uint, UnityEngine.Object> hashToObject = new Dictionary<uint, UnityEngine.Object>();
            public Dictionary<UnityEngine.Object, uint> objectToHash = new Dictionary<UnityEngine.Object, uint>();

            public List<LevelObjectReference> ResourcesList
            {
                get
                {
                    return resourcesList;
                }
            }

            public UnityEngine.Object GetReference(uint hash)
            {
                UnityEngine.Object retValue;
                if (hashToObject.TryGetValue(hash, out retValue))
                    return retValue;
                return null;
            }

            public uint GetHash(UnityEngine.Object obj)
            {
                uint retValue = 0;
                if (objectToHash.TryGetValue(obj, out retValue))
                    return retValue;
                // 0 doubles as the not-found result, so an object registered under hash 0 cannot
                // be told apart from an unknown one.
                return 0;
            }

            public bool ContainsHash(uint hash)
            {
                if (hashToObject.ContainsKey(hash))
                    return true;
                return false;
            }


            /// <summary>
            /// Polynomial string hash in uint arithmetic that wraps on overflow in the default
            /// unchecked context. Starting from 23, "A" (65) gives 23*31+65 = 778 and "AB" gives
            /// 778*31+66 = 24184; an empty string yields 23.
            /// </summary>
            public static uint HashString(string text)
            {
                uint hash = 23;
                
                foreach (char c in text)
                {
                    hash = hash* 31 +c;
                }
                return hash;
            }

            public void ListToDictionary()
            {
				hashToObject.Clear();
				objectToHash.Clear();

				for (int i = 0; i < resourcesList.Count; i++)
                {
                    // Entries with a missing reference or an already seen hash are skipped, so the
                    // first entry for a hash wins.
                    if (resourcesList[i].reference == null)
                        continue;
                    if (hashToObject.ContainsKey(resourcesList[i].hash))
                        continue;


                    hashToObject.Add(resourcesList[i].hash, resourcesList[i].reference);
                    objectToHash.Add(resourcesList[i].reference, resourcesList[i].hash);

                }

                // Clearing the serialized list after the copy leaves ResourcesList empty at
                // runtime, and the dictionaries become the only source.
                resourcesList.Clear();

            }
        }


    }
}
