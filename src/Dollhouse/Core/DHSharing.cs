/*
 * Saves and loads a dollhouse game's rooms, static data and shareable characters, and moves
 * characters between games through a common shared folder. Each game keeps its own directory for
 * room files, its shared-item list and a Restore folder. It also writes an .objects data file and
 * an .objects.meta index into the common SharedObjects directory, which other games read. Load and
 * Save both take a file lock first, run their before/after callbacks and release the lock through
 * Unlock. Save writes everything to temporary files and only moves them over the real files once
 * every step has succeeded.
 */
namespace Dollhouse.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using UnityEngine;
	using Dollhouse.Extensions;

	/// <summary>
	/// Handle objects that are transported between games and handle saving and loading.
	/// </summary>
	[FastSerializer.IgnoreFastSerialize]
	public class DHSharing
	{
		/// <summary>
		/// Written as the first Int32 of every .objects.meta index; readers only parse an index
		/// whose first value is 1.
		/// </summary>
		public const int sharingVersion = 1;
		/// <summary>
		/// Created lazily by the Instance getter. The setter can replace it, or set it to null so
		/// that the next read creates a new one.
		/// </summary>
		private static DHSharing instance = null;

		/// <summary>
		/// Holds the exclusive handle on LockFile.lock from a successful IsSharingLocked call until
		/// Unlock disposes it.
		/// </summary>
		private FileStream lockStream = null;
		private GameObject changesInThisVersion;
		private string bundlePath;

		/// <summary>
		/// The folder named after this game inside the shared folder. It is null until SetupSharing
		/// has run.
		/// </summary>
		public string BundlePath
		{
			get { return bundlePath; }
		}


		/// <summary>
		/// Common SharedObjects directory holding every game's .objects and .objects.meta pair.
		/// </summary>
		private string sharedContentPath;
		/// <summary>
		/// Restore folder inside this game's folder. Its .prefab files are applied on each Load
		/// while sharing is on, and deleted by Save.
		/// </summary>
		private string restorePath;

		private List<DHShareItem.ShareInformation> sharedObjects = new List<DHShareItem.ShareInformation>();

		/// <summary>
		/// JSON file in each game folder that lists the share informations that game currently
		/// owns.
		/// </summary>
		private const string SHARED_LIST = "SharedGameObjectsList.json";

		/// <summary>
		/// Get the current instance or create a new one if none is found.
		/// </summary>
		public static DHSharing Instance
		{
			get
			{
				if (instance == null)
					instance = new DHSharing();
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		public System.Action onBeforeSave;

		public System.Action onAfterSave;

		public System.Action onBeforeLoad;

		public System.Action onAfterLoad;

		public const string INFO_EXTENSION = ".json";
		
		/// <summary>
		/// Length of ".meta", not of ".json". Removing this many characters from a path ending in
		/// .objects.meta leaves the matching .objects data path.
		/// </summary>
		public const int INFO_EXTENSION_LENGHT = 5;
		
		public const string PREFAB_EXTENSION = ".prefab";

		public const int PREFAB_EXTENSION_LENGHT = 7;
		
		public const string STATICS_FILENAME = "Other.data";

		private bool isLoading = false;

		public bool BeforeSave
		{
			get { return beforeSave; }
		}
		
		public bool IsLoading
		{
			get { return isLoading; }
			private set { isLoading = value; }
		}

		/// <summary>
		/// Works together with loadedFor so that statics and room state are read once per sender,
		/// and not on every Load.
		/// </summary>
		private bool firstLoad = false;
		// The game manager whose scene got the game state: a scene made anew (the house after the character builder) loads it again.
		private object loadedFor;
		/// <summary>
		/// True only while onBeforeSave runs, so handlers can tell through BeforeSave that a save
		/// is about to happen.
		/// </summary>
		private bool beforeSave = false;

		/// <summary>
		/// Registry of id-keyed blobs written to Other.data by SaveStatics and read back by
		/// LoadStatics.
		/// </summary>
		public StaticSaves staticSaves = new StaticSaves ();

		/// <summary>
		/// Must run before Load or Save, because it fills bundlePath, sharedContentPath and
		/// restorePath, which those methods combine paths with. It creates any missing shared
		/// texture, sound, object and restore directories, and points the sprite and audio
		/// exporters at the texture and sound folders.
		/// </summary>
		public void SetupSharing ()
		{
			FastSerializer.SerializationTypes.Startup();

			if (!Directory.Exists (Path.Combine (DHGameManager.Instance.SharedFolder, "SharedTextures"))) {
				Directory.CreateDirectory (Path.Combine (DHGameManager.Instance.SharedFolder, "SharedTextures"));
			}
			
			if (!Directory.Exists (Path.Combine (DHGameManager.Instance.SharedFolder, "SharedSounds"))) {
				Directory.CreateDirectory (Path.Combine (DHGameManager.Instance.SharedFolder, "SharedSounds"));
			}
			
			FastSerializer.SpriteSerializer.Instance.ExportPath = Path.Combine (DHGameManager.Instance.SharedFolder, "SharedTextures");
			FastSerializer.AudioClipSerializer.Instance.ExportPath = Path.Combine (DHGameManager.Instance.SharedFolder, "SharedSounds");
			// Each game gets its own subfolder of the shared folder, named after GameName.
			bundlePath = Path.Combine (DHGameManager.Instance.SharedFolder, DHGameManager.Instance.GameName);
			sharedContentPath = Path.Combine (DHGameManager.Instance.SharedFolder, "SharedObjects");
			if (!Directory.Exists (sharedContentPath)) {
				Directory.CreateDirectory (sharedContentPath);
			}
			
			restorePath = Path.Combine (bundlePath, "Restore");
			if (!Directory.Exists (restorePath)) {
				Directory.CreateDirectory (restorePath);
			}
		}

		/// <summary>
		/// Check if the sharing is busy while loading and saving.
		/// </summary>
		/// <returns>True if the save manager is busy. False otherwise.</returns>
		public bool IsSharingLocked ()
		{
			// The lock is the open handle itself. FileShare.None makes a second open fail while
			// another game or call holds it, and that failure is reported as locked. On success
			// the stream stays in lockStream, so the caller now owns the lock and must call
			// Unlock.
			string globalLockfile = Path.Combine (DHGameManager.Instance.SharedFolder, "LockFile.lock");
			try {
				lockStream = new FileStream (globalLockfile,
											 FileMode.OpenOrCreate,
											 FileAccess.ReadWrite,
											 FileShare.None);
			} catch (Exception) {
				lockStream = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a new empty list when the file is missing, is empty or fails to parse, so
		/// callers never get null.
		/// </summary>
		private ListOfSharedItems LoadListOfSharedItems (string path)
		{
			if (File.Exists (path)) {
				try {
					string jsonString = File.ReadAllText (path);
					// An empty file is treated like a missing one rather than handed to
					// JsonUtility.
					if (jsonString.Length != 0) {
						return JsonUtility.FromJson<ListOfSharedItems> (jsonString);
					}
				} catch (System.Exception errorMessage) {
					Debug.LogError ("Error obtaining my list of shared objects" + errorMessage.Message + "\n" + errorMessage.StackTrace);
				}
			}
			return new ListOfSharedItems ();
		}

		/// <summary>
		/// Removes scene share items that this game's list does not claim but another game's list
		/// does, meaning the object now lives in another game. Nothing is removed when this game's
		/// own list is empty or missing.
		/// </summary>
		public void CheckIfSharableBelongsToScene ()
		{
			ListOfSharedItems mListOfSharedItems = LoadListOfSharedItems (Path.Combine (bundlePath, SHARED_LIST));
			ListOfSharedItems otherGameLists = new ListOfSharedItems ();
			
			// The shared folder's SharedTextures, SharedSounds and SharedObjects directories come
			// back here as well. They have no list file, so they add nothing.
			string[] gamesPaths = GetOtherGamesPath ();
			foreach (string gamePath in gamesPaths) {
				ListOfSharedItems otherListOfItems = LoadListOfSharedItems (Path.Combine (gamePath, SHARED_LIST));
				if (!otherListOfItems.IsEmpty) {
					otherGameLists.data.AddRange (otherListOfItems.data);
				}
			}
			
			
			if (!mListOfSharedItems.IsEmpty) {
				var allItems = DHShareItem.shareItems;
				var count = DHShareItem.shareItems.Count;
				for (int i = 0; i < count; i++) {
					// The count is taken before the loop, and each item is checked against this
					// game's list first and other games' lists second.
					DHShareItem item = allItems [i];
					
					//check if it's in my list
					if (!mListOfSharedItems.ContainsPrefab (item.shareInformations)) {
						
						//check if is in other games
						if (otherGameLists.ContainsPrefab (item.shareInformations)) {
							item.ProperDestroy ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends the share informations of the given items to the list file in gamePath. It does
		/// nothing when that file is missing or empty, so it never creates a list. Read and write
		/// errors are only logged.
		/// </summary>
		public void AddObjectsToSharableList (string gamePath, List<DHShareItem> items)
		{
			string path = Path.Combine(gamePath, SHARED_LIST);

			if (!File.Exists(path))
			{
				return;
			}
			
			try
			{
				string jsonString = File.ReadAllText(path);

				if (jsonString.Length != 0)
				{
					ListOfSharedItems mListOfSharedItems = JsonUtility.FromJson<ListOfSharedItems>(jsonString);
					
					int count = items.Count;
					
					// The count variable is not used. The loop reads items.Count, which is the
					// same value here.
					for (int i = 0; i < items.Count; i++)
					{
						mListOfSharedItems.data.Add(items[i].shareInformations);
					}
					
					File.WriteAllText(path, JsonUtility.ToJson(mListOfSharedItems));
				}
			}
			catch (System.Exception errorMessage)
			{
				Debug.LogError(errorMessage.Message);
			}
		}

		/// <summary>
		/// Applies each .prefab in the Restore folder. It deserializes the prefab, destroys any
		/// other live share item with the same share information, records it in this game's list,
		/// marks it as this game's, resets its position, puts a character into the menu and
		/// notifies the restore listeners.
		/// </summary>
		private void LoadPrefabsFromRestore ()
		{
			string[] restoreFiles = Directory.GetFiles (restorePath, "*" + PREFAB_EXTENSION);
			if (restoreFiles != null) {
				for (int i = restoreFiles.Length, j = 0; j < i; j++) {
					// The stream stays open during the duplicate scan and is closed only after it.
					FileStream stream = File.Open (restoreFiles [j], FileMode.Open, FileAccess.Read);
					GameObject go = FastSerializer.PrefabSerializer.DeserializePrefab (stream);
					DHShareItem shareItem = go.GetComponent<DHShareItem> ();
					// The freshly deserialized item is skipped, and so are items already marked
					// dead, so only an older copy of the same object is destroyed.
					foreach (DHShareItem item in DHShareItem.shareItems)
					{
						if (item == shareItem || item.IsDead)
						{
							continue;
						}
						
						if (shareItem.shareInformations == item.shareInformations)
						{
							Debug.Log("ProperDestr", shareItem);
							item.ProperDestroy();
						}
					}

					stream.Close ();
					// Has an effect only if SharedGameObjectsList.json already exists in this
					// game's folder, because AddObjectsToSharableList never creates it.
					AddObjectsToSharableList(bundlePath, new List<DHShareItem>(new DHShareItem[] { shareItem }));
					shareItem.shareInformations.currentGame = DHGameManager.Instance.GameName;
					go.GetComponent<DHDraggableObject> ().ResetToInitialPosition ();

					var character = go.GetComponent<DHECharacterController> ();
					if (character != null) {
						character.ForceAddToMenu (true, false, false);
					}

					// Runs after all other set-up, so listeners see the item already placed and
					// claimed by this game.
					LoadObjectFromRestoreCallback (shareItem);
				}
			}
		}

		/// <summary>
		/// Called by Save while sharing is on, after the restored objects have been written out, so
		/// each restore prefab is applied until the next save. A file that fails to delete is
		/// logged and skipped.
		/// </summary>
		private void DeletePrefabsInRestoreFolder()
		{
			if (Directory.Exists(restorePath))
			{
				string[] restoreFiles = Directory.GetFiles(restorePath, "*" + PREFAB_EXTENSION);
				if (restoreFiles != null)
				{
					for (int i = restoreFiles.Length, j = 0; j < i; j++)
					{
						try
						{
							File.Delete(restoreFiles[j]);
						}
						catch (System.Exception errorMessage)
						{
							Debug.LogError(errorMessage.Message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Restore listeners. StartListen adds a delegate only once, StopListen removes it, and
		/// LoadObjectFromRestoreCallback calls them in the order they were added.
		/// </summary>
		private List<Action<DHShareItem>> onLoadedFromRestore;
		
		public DHSharing()
		{
			onLoadedFromRestore = new List<Action<DHShareItem>>();
		}

		public void StartListenLoadObjectFromRestore(Action<DHShareItem> func)
		{
			if (!onLoadedFromRestore.Contains(func))
			{
				onLoadedFromRestore.Add(func);
			}
		}
		
		public void StopListenLoadObjectFromRestore(Action<DHShareItem> func)
		{
			onLoadedFromRestore.Remove(func);
		}

		/// <summary>
		/// Walks the list by index so that it can drop entries in place. After RemoveAt, i is moved
		/// back one so the next listener, which moved into slot i, is not skipped.
		/// </summary>
		private void LoadObjectFromRestoreCallback(DHShareItem item)
		{
			for (int i = 0; i < onLoadedFromRestore.Count; i++)
			{
				// A null delegate, or one whose Target is null, is removed from the list instead
				// of being called.
				if (onLoadedFromRestore[i] == null || onLoadedFromRestore[i].Target == null)
				{
					onLoadedFromRestore.RemoveAt(i);
					i--;
					continue;
				}
				
				onLoadedFromRestore[i](item);                
			}
		}

		/// <summary>
		/// Load the game state and the shared objects.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		public void Load (object sender)
		{
			// Nothing is read and no lock is taken when saving is turned off for the game.
			if (!DHGameManager.Instance.enableSaving) {
				return;
			}

			// When the reset counter in versioning lags behind the one in commonData, it is synced
			// and saved, and the active scene is reloaded. The return happens before the lock is
			// taken, so the reloaded scene's own Load takes the normal path.
			if (ManagerSingleton<DHSaveManager>.Instance.versioning.lastReset != ManagerSingleton<DHSaveManager>.Instance.commonData.lastReset) {
				ManagerSingleton<DHSaveManager>.Instance.versioning.lastReset = ManagerSingleton<DHSaveManager>.Instance.commonData.lastReset;
				ManagerSingleton<DHSaveManager>.Instance.Save ();
				var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene ();
				UnityEngine.SceneManagement.SceneManager.LoadScene (scene.name);
				return;
			}

			// Waits in 150 ms steps on the calling thread until this call itself holds the lock
			// file. On exit lockStream is open, and Unlock at the end of Load closes it.
			while (IsSharingLocked ()) {
				System.Threading.Thread.Sleep (150);
			}

			// IsLoading stays true from here until just before Unlock, and onBeforeLoad and
			// onAfterLoad run inside that window.
			isLoading = true;

			if (onBeforeLoad != null) {
				onBeforeLoad ();
			}

			// On a new install nothing is loaded. Shared-folder files are wiped through
			// DeleteAllSavesOfGames, the last room is cleared and the current version is recorded.
			if (ManagerSingleton<DHSaveManager>.Instance.versioning.IsNewInstall ()) {
				Debug.Log ("Last version :" + ManagerSingleton<DHSaveManager>.Instance.versioning.LatestGameBuild ());
				Debug.Log ("Current version :" + DHGameManager.GetBuildNumber ());
				ManagerSingleton<DHSaveManager>.Instance.roomInformations.lastRoom = string.Empty;
				DeleteAllSavesOfGames ();
				ManagerSingleton<DHSaveManager>.Instance.versioning.AddCurrentGameVersion ();
				ManagerSingleton<DHSaveManager>.Instance.Save ();
			} else {
				try {
					var t = Time.realtimeSinceStartup;
					// Statics and room hierarchies are read on the first Load, and again when a
					// different sender asks, for example a freshly built scene. Repeated Loads
					// from the same sender only refresh the shared objects.
					if (!firstLoad || loadedFor != sender) {
						LoadStatics ();
						LoadGameState ();
						firstLoad = true;
						loadedFor = sender;
					}

					// Restore prefabs are applied before the ownership check and the shared-object
					// load, so a restored object is already in this game's list when those steps
					// run.
					if (DHGameManager.Instance.enableSharing) {
						LoadPrefabsFromRestore ();
					}
					// Loads only this game's own .objects.meta when sharing is off, and every
					// game's index when it is on.
					CheckIfSharableBelongsToScene ();
					LoadSharableObjects (DHGameManager.Instance.enableSharing);
					RGameObject.AssignAllGameObjects ();
					RComponent.AssignAllComponents ();

					foreach (DHUserInterface userInterfaces in DHUserInterface.interfaces) {
						userInterfaces.gameObject.SetActive (true);
					}
					foreach (var character in DHECharacterController.characters) {
						character.Visibility.isVisible = true;
					}
					// Clean-up after deserializing: the serializer's static caches are cleared,
					// then a collection and an unload of unused assets run.
					FastSerializer.PrefabSerializer.CleanStaticData ();
					System.GC.Collect ();
					Resources.UnloadUnusedAssets ();
					Debug.Log ("Load:" + (Time.realtimeSinceStartup - t));

				} catch (Exception errorMessage) {
					// Any failure while loading is logged. Saves are cleared through the save
					// manager and the scene is reloaded, and the after-load callback and Unlock
					// below still run.
					Debug.LogError ("Fatal error: " + errorMessage.Message + "\n" + errorMessage.StackTrace);
					ManagerSingleton<DHSaveManager>.Instance.DeleteAllSavesOfGames ();
					isLoading = false;
					UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name);
				}
			}

			if (onAfterLoad != null) {
				onAfterLoad ();
			}

			isLoading = false;
			Unlock ();
		}

		/// <summary>
		/// Returns, in list order, only the share items that are characters.
		/// </summary>
		private List<DHShareItem> FindGoodShareItemsForSave()
		{
			List<DHShareItem> res = new List<DHShareItem>();
			
			for (int i = DHShareItem.shareItems.Count, j = 0; j < i; j++)
			{
				if (DHShareItem.shareItems[j].IsCharacter)
				{
					res.Add(DHShareItem.shareItems[j]);
				}
			}
			return res;
		}

		/// <summary>
		/// Lists the subdirectories of the shared folder. Unless includeOwn is set, the first one
		/// whose name equals GameName is dropped.
		/// </summary>
		private string[] GetOtherGamesPath(bool includeOwn = false)
		{
			List<string> dirs = new List<string>(Directory.GetDirectories(DHGameManager.Instance.SharedFolder));				
			if (!includeOwn) {
				for (int i = 0; i < dirs.Count; i++) {
					if (Path.GetFileName (dirs [i]) == DHGameManager.Instance.GameName) {
						dirs.RemoveAt (i);
						break;
					}
				}
			}
			return dirs.ToArray();
		}
		
		/// <summary>
		/// For every room with a SaveHierarchy, it looks for RoomName.roominfo in this game's
		/// folder. If the file is there, the room's current hierarchy is destroyed and replaced by
		/// the deserialized one, parented to the room at local zero. Rooms without a file keep
		/// their scene hierarchy.
		/// </summary>
		private void LoadGameState ()
		{	
			for (int i = 0; i < DHRoom.rooms.Count; i++) {
				var room = DHRoom.rooms [i];
				if (room.SaveHierarchy != null) {
					string path = Path.Combine (bundlePath, room.RoomTag.RoomName + ".roominfo");
					if (File.Exists (path)) {
						// DestroyImmediate removes the old hierarchy right away, so it does not
						// sit next to the loaded one for the rest of the frame.
						UnityEngine.Object.DestroyImmediate (room.SaveHierarchy);
						var ms = new MemoryStream (File.ReadAllBytes (path));
						room.SaveHierarchy = FastSerializer.PrefabSerializer.DeserializePrefab (ms);
						room.SaveHierarchy.transform.parent = room.transform;
						room.SaveHierarchy.transform.localPosition = Vector3.zero;
						ms.Close ();
					}
				}
			}
		}
		
		/// <summary>
		/// Sends back to its initial position every draggable in the socket that has no
		/// DHShareItem, or whose sharing is disabled. Shareable attachments stay in the socket and
		/// travel with the character.
		/// </summary>
		public void DiscardSocket (DHSocket socket)
		{
			for (int i = socket.transform.childCount, j = 0; j < i; j++) {
				var draggable = socket.transform.GetChild (j).GetComponent<DHDraggableObject> ();
				if (draggable != null) {
					var item = draggable.GetComponent<DHShareItem> ();
					if (item == null || !item.enabledSharing) {
						socket.Remove (draggable);
						draggable.ResetToInitialPosition ();
					}
				}
			}
		}

		/// <summary>
		/// Serializable form of a game's shared list. Only the public version and data fields are
		/// part of the JSON. Lookups sort data by key before searching.
		/// </summary>
		[Serializable]
		public class ListOfSharedItems
		{
			public int version;
			private ShareInformationComparer comparer;
			public List<DHShareItem.ShareInformation> data = new List<DHShareItem.ShareInformation>();

			/// <summary>
			/// -1 means data has not been sorted yet. ContainsPrefab and IsEmpty sort on first use
			/// and then cache data.Count here.
			/// </summary>
			private int count = -1;

			public ListOfSharedItems()
			{
			}
			
			/// <summary>
			/// The sort key is staticObjectID when it is non-zero, otherwise objectID. For example,
			/// {objectID 42, staticObjectID 0} sorts by 42, and {objectID 42, staticObjectID 7}
			/// sorts by 7.
			/// </summary>
			public class ShareInformationComparer : IComparer<DHShareItem.ShareInformation>
			{
				public int Compare(DHShareItem.ShareInformation x, DHShareItem.ShareInformation y)
				{
					int a = x.staticObjectID == 0 ? x.objectID : x.staticObjectID;
					int b = y.staticObjectID == 0 ? y.objectID : y.staticObjectID;
					return a.CompareTo(b);
				}
			}

			/// <summary>
			/// Copies the items' share informations and sorts them at once, so count is set and the
			/// lazy sort in ContainsPrefab is skipped.
			/// </summary>
			public ListOfSharedItems(List<DHShareItem> sharedItems)
			{
				count = sharedItems.Count;
				data = new List<DHShareItem.ShareInformation>(count);
				for (int i = 0; i < count; i++)
				{
					data.Add(sharedItems[i].shareInformations);
				}
				comparer = new ShareInformationComparer();
				data.Sort(comparer);
			}

			/// <summary>
			/// Needs a match by Equals, not only an equal key. The binary search finds one entry
			/// with the same key, but several entries can share a key, so a miss there falls back
			/// to a full linear scan over the first count entries.
			/// </summary>
			public bool ContainsPrefab(DHShareItem.ShareInformation item)
			{
				// Lists built by the parameterless constructor are sorted here on first lookup.
				if (count == -1)
				{
					comparer = new ShareInformationComparer();
					data.Sort(comparer);
					count = data.Count;
				}
				int index = data.BinarySearch(item, comparer);
				if (index > -1 && data[index].Equals(item))
				{
					return true;
				}

				for (int i = 0; i < count; i++)
				{
					if (data[i].Equals(item))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Reading this property also runs the lazy sort, and the answer reflects data as it
			/// was at that moment.
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					if (count == -1)
					{
						comparer = new ShareInformationComparer();
						data.Sort(comparer);
						count = data.Count;
					}
					return count == 0;
				}
			}
        }

        /// <summary>
        /// Before a character is destroyed, non-shareable items in each of its ten sockets are sent
        /// back to their initial positions, so they stay in this game.
        /// </summary>
        private void DiscardCharacterObjectsBeforeDeleting(DHShareItem shareItem)
        {
            var character = shareItem.GetComponent<DHECharacterController>();
            if (character != null)
            {
                DiscardSocket(character.socketData.accesory);
                DiscardSocket(character.socketData.glasses);
                DiscardSocket(character.socketData.hat);
                DiscardSocket(character.socketData.gloveLeft);
                DiscardSocket(character.socketData.gloveRight);
                DiscardSocket(character.socketData.mask);
                DiscardSocket(character.socketData.neck);
                DiscardSocket(character.socketData.rightHand);
                DiscardSocket(character.socketData.leftHand);
                DiscardSocket(character.socketData.wig);
            }
        }

		/// <summary>
		/// Reads index records from .objects.meta files, then rebuilds characters from the matching
		/// .objects data and returns them. Each data file is read into memory once. A scene copy
		/// with equal share information is destroyed before its replacement is created.
		/// </summary>
		public List<DHECharacterController> LoadSharableObjects (bool includeAll = true)
		{
			List<DHECharacterController> loadCharacters = new List<DHECharacterController> ();
			List<BinaryData> dataList = new List<BinaryData> ();

			List<string> metaFiles;
			// With includeAll every game's index is read, including this game's own. Otherwise
			// only GameName.objects.meta is read.
			if (includeAll) {
				metaFiles = GetObjectMetas (sharedContentPath, true);
			} else {
				// GetFiles treats the file name as a search pattern here, and the result is empty
				// when this game has no index yet.
				metaFiles = new List<string> (Directory.GetFiles (sharedContentPath, DHGameManager.Instance.GameName + ".objects.meta"));
			}

			// Index layout: an Int32 version, then records of Int64 offset, currentGame,
			// originGame, Int32 objectID and Int32 staticObjectID, repeated to the end of the
			// stream. Files with any other version are skipped.
			for (int i = 0; i < metaFiles.Count; ++i) {
				BinaryReader metaBinary = new BinaryReader (new MemoryStream (File.ReadAllBytes (metaFiles [i])));
				int nMetaVersion = metaBinary.ReadInt32 ();
				if (nMetaVersion == 1) {
					// Removing ".meta" leaves the path of the .objects data file the offsets point
					// into.
					string tmp = metaFiles [i].Remove (metaFiles [i].Length - INFO_EXTENSION_LENGHT);
					long metaStreamLength = metaBinary.BaseStream.Length;
					while (metaBinary.BaseStream.Position < metaStreamLength) {
						long targetPos = metaBinary.ReadInt64 ();
						DHShareItem.ShareInformation infos = new DHShareItem.ShareInformation () {
							currentGame = metaBinary.ReadString (),
							originGame = metaBinary.ReadString (),
							objectID = metaBinary.ReadInt32 (),
							staticObjectID = metaBinary.ReadInt32 ()
						};
						dataList.Add (new BinaryData () { infos = infos, position = targetPos, targetFile = tmp });
					}
				}
				metaBinary.Close ();
			}

			int itemCount = DHShareItem.shareItems.Count;

			// One in-memory stream per data file, shared by every record from that file and closed
			// after the loop.
			Dictionary<string, Stream> ptrs = new Dictionary<string, Stream>();
			string currentObjectFile = Path.Combine (sharedContentPath, DHGameManager.Instance.GameName + ".objects");

            // True when this game's SharedGameObjectsList.json does not exist. In that case even
            // records owned by this game are loaded again.
            bool hasOwnMetaFile = !File.Exists(System.IO.Path.Combine(bundlePath, SHARED_LIST));
			
			// A record is loaded when it belongs to another game, when no scene object carries its
			// share information, or when this game has no list file yet. Records this game owns
			// that are already in the scene are left alone.
			foreach (BinaryData data in dataList) {
				//check if this object is from this one
				if (!data.infos.BelongToThisGame () || !DHShareItem.ContainsObject (data.infos) || hasOwnMetaFile && data.infos.BelongToThisGame()) {
					//check if i have iside this scene
					
					for (int i = 0; i < itemCount; ++i) {
						// The old copy is destroyed with the deferred Destroy, after its
						// non-shareable socket items have been returned.
						if (DHShareItem.shareItems[i].shareInformations == data.infos) {
                            DiscardCharacterObjectsBeforeDeleting(DHShareItem.shareItems[i]);
							UnityEngine.Object.Destroy (DHShareItem.shareItems [i].gameObject);
						}
					}
					
					//if i don't I need to extra it and add to the scene					               
					if (!ptrs.ContainsKey (data.targetFile)) {
						// A record whose data file has vanished is logged and skipped, and the
						// remaining records still load.
						if (!File.Exists (data.targetFile)) {
							UnityEngine.Debug.LogError ("Invalid target file, this should never happen. Aborting");
							continue;
						}
						ptrs.Add (data.targetFile, new MemoryStream (File.ReadAllBytes (data.targetFile)));
					}
					
					// The data file layout at each offset is an Int32 length followed by that many
					// bytes of serialized prefab.
					BinaryReader reader = new BinaryReader (ptrs [data.targetFile]);
					reader.BaseStream.Seek (data.position, SeekOrigin.Begin);
					int length = reader.ReadInt32 ();
					MemoryStream memory = new MemoryStream (reader.ReadBytes (length));
					GameObject go = FastSerializer.PrefabSerializer.DeserializePrefab (memory);
					memory.Close ();
					DHShareItem shareItem = go.GetComponent<DHShareItem> ();
					go.GetComponent<DHDraggableObject> ().CurrentPlacementParent = null;
					// Loaded characters start parked ten units below the origin under the game
					// manager. Their placement parent is cleared, and ForceAddToMenu is called on
					// them.
					go.transform.position = Vector3.down * 10f;
					go.transform.rotation = Quaternion.identity;
					go.transform.SetParent (DHGameManager.Instance.transform);
					var character = go.GetComponent<DHECharacterController> ();
					character.ForceUpdatePositions ();
					character.ForceAddToMenu (false, true, false);
					loadCharacters.Add (character);
					// An object from another game that was read out of this game's own data file
					// is claimed by this game.
					if (!data.infos.BelongToThisGame () && data.targetFile == currentObjectFile) {
						shareItem.shareInformations.currentGame = DHGameManager.Instance.GameName;
					}
				}
			}
	
			foreach (var ptr in ptrs) {
				ptr.Value.Close ();
			}
			
			return loadCharacters;
		}
		
		/// <summary>
		/// Stages Other.data as a temp file that Save moves into place later. When no listener is
		/// registered the blob is empty, nothing is staged, and any old Other.data is kept.
		/// </summary>
		public void SaveStatics (ref List<TempFileData> temp)
		{
			byte[] data = staticSaves.SaveData ();
			if (data.Length > 0) {
				string tempFile = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
				File.WriteAllBytes (tempFile, staticSaves.SaveData ());
				temp.Add (new TempFileData (tempFile, Path.Combine (bundlePath, STATICS_FILENAME)));
			}
		}
		
		/// <summary>
		/// Does nothing when Other.data is missing, so listeners keep their current state.
		/// </summary>
		public void LoadStatics ()
		{
			string filename = Path.Combine (bundlePath, STATICS_FILENAME);
			if (File.Exists (filename)) {
				staticSaves.LoadData (File.ReadAllBytes (filename));
			}
		}
		
		/// <summary>
		/// Save the game state and the shared objects.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		public void Save (object sender)
		{
			// As in Load, disabled saving skips everything, including the lock.
			if (!DHGameManager.Instance.enableSaving) {
				return;
			}
			// Waits in 150 ms steps until this call holds the lock. The finally block below always
			// releases it, even when a step throws.
			while (IsSharingLocked ()) {
				System.Threading.Thread.Sleep (150);
			}

			try {
			// BeforeSave reads true only while the before-save handlers run.
			beforeSave = true;
			if (onBeforeSave != null) {
				onBeforeSave ();
			}
			beforeSave = false;

			// UI is hidden and characters are pulled out of the menu before serializing. Load
			// turns the UI back on.
			foreach (var ui in DHUserInterface.interfaces) {
				ui.gameObject.SetActive (false);
			}
			foreach (var character in DHECharacterController.characters) {
				character.PullOutFromMenu ();
			}

			var t = Time.realtimeSinceStartup;
			List<TempFileData> temp = new List<TempFileData> ();
			// The flag is raised only while shareable characters are serialized, and lowered
			// before the room hierarchies are written.
			FastSerializer.PrefabSerializer.ignoreDontSaveInBuild = true;
			SaveSharableObjects (ref temp);
			FastSerializer.PrefabSerializer.ignoreDontSaveInBuild = false;
			System.GC.Collect ();
			SaveGameState (ref temp);
			SaveStatics (ref temp);

			// The Restore folder is cleared only when sharing is on, after its objects have been
			// written into this game's shared data.
			if (DHGameManager.Instance.enableSharing) {
				FastSerializer.ResourcesContainer.Instance.Save (); //we save resources that were created by textures for example
				DeletePrefabsInRestoreFolder ();
			}

			if (onAfterSave != null)
				onAfterSave ();

			// Real files are replaced only here, after every step and onAfterSave have succeeded.
			// If any step throws, the targets stay as they were and the temp files are left in the
			// cache.
			foreach (var tempFile in temp) {
				tempFile.Move ();
			}

			temp = null;
			System.GC.Collect ();

			Debug.Log ("Save:" + (Time.realtimeSinceStartup - t));
			} finally {
				Unlock();
			}
		}
		
		/// <summary>
		/// Deletes every file under the shared folder and all its subfolders, except names ending
		/// in "Save.json". It then increments the shared reset counter, copies it to versioning and
		/// saves, which is what Load later compares. A file that cannot be deleted is logged and
		/// the rest still go.
		/// </summary>
		public void DeleteAllSavesOfGames ()
		{
			// Includes the lock file. On Windows, a lock file open with FileShare.None will fail
			// to delete and only gets logged.
			string[] files = Directory.GetFiles (DHGameManager.Instance.SharedFolder, "*", SearchOption.AllDirectories);
			
			for (int i = 0; i < files.Length; i++) {
				if (files [i].EndsWith ("Save.json")) {
					continue;
				}
				
				try {
					File.Delete (files [i]);
				} catch (System.Exception errorMessage) {
					Debug.LogError ("Error while deleting all datas" + errorMessage.Message + "\n" + errorMessage.StackTrace);
				}
			}
			ManagerSingleton<DHSaveManager>.Instance.commonData.lastReset++;
			ManagerSingleton<DHSaveManager>.Instance.versioning.lastReset = ManagerSingleton<DHSaveManager>.Instance.commonData.lastReset;
			ManagerSingleton<DHSaveManager>.Instance.Save ();
		}
		
		/// <summary>
		/// Stages this game's shared list and one .roominfo per room that has a SaveHierarchy, all
		/// as temp files for Save to move.
		/// </summary>
		private void SaveGameState (ref List<TempFileData> temp)
		{
			// The list holds every share item in the scene, not only characters, and is tagged
			// with the current build number.
			ListOfSharedItems mListOfSharedItems = new ListOfSharedItems(DHShareItem.shareItems);
			mListOfSharedItems.version = DHGameManager.GetBuildNumber();
			
			string tempJsonFilename = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
			File.WriteAllText (tempJsonFilename, JsonUtility.ToJson (mListOfSharedItems));
			temp.Add (new TempFileData (tempJsonFilename, Path.Combine (bundlePath, SHARED_LIST)));

			// One buffer is reused for every room. SetLength(0) empties it after each write, so
			// rooms do not pile into one file.
			MemoryStream stream = new MemoryStream ();
			for (int i = 0; i < DHRoom.rooms.Count; i++) {
				var room = DHRoom.rooms [i];
				if (room.SaveHierarchy != null) {
					string tempFile = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
					FastSerializer.PrefabSerializer.SerializePrefab (room.SaveHierarchy, stream);
					File.WriteAllBytes (tempFile, stream.ToArray ());
					stream.SetLength (0);
					temp.Add (new TempFileData (tempFile, Path.Combine (bundlePath, room.RoomTag.RoomName + ".roominfo")));
				}
			}
		}
		
		public class UpdatedObjectData
		{
			public DHIdentifier identifier;
			public int parentID;
		}
		
		/// <summary>
		/// Writes this game's .objects and .objects.meta from its live characters, and removes
		/// those objects from other games' data and lists. Characters whose currentGame is another
		/// game are destroyed instead, since they now live there. Items in obj are skipped at first
		/// but are still written out later. With onlyExternal, each written character is destroyed
		/// right after serialization.
		/// </summary>
		public List<DHShareItem> SaveSharableObjects (ref List<TempFileData> temp, bool onlyExternal = false, List<DHShareItem> obj = null)
		{
			string currentGame = DHGameManager.Instance.GameName;
			int itemCount = DHShareItem.shareItems.Count;
			List<DHShareItem> goodItems = new List<DHShareItem> (itemCount);
			for (int i = 0; i < itemCount; i++) {
				if (DHShareItem.shareItems [i].IsCharacter) {
					goodItems.Add (DHShareItem.shareItems [i]);
				}
			}
			
			// Removing at i and then stepping i back keeps the walk correct while the list
			// shrinks.
			for (int i = 0; i < goodItems.Count; ++i) {
				if (obj != null && obj.Contains (goodItems [i])) {
					continue;
				}

				// A character claimed by another game is taken out of the bottom menu and
				// destroyed at once, so it is not written into this game's files.
				if (goodItems [i].shareInformations.currentGame != currentGame) {
					var target = goodItems [i].Character;
					BottomMenu.Instance.RemoveIfInMenu (DHECharacterController.GetGroupString (target.bodyType, target.gender), target.gameObject);
					Debug.Log ("Destroy " + goodItems [i].gameObject, goodItems [i].gameObject);
					UnityEngine.Object.DestroyImmediate (goodItems [i].gameObject);
					goodItems.RemoveAt (i);
					--i;
				} else {
					// Forcibly hidden characters are neither destroyed nor saved.
					if (goodItems[i].Character.forcedHidden) {
						goodItems.RemoveAt (i);
						--i;
					} else {
						// Child share items, including inactive ones, take on the parent's
						// currentGame, so attachments move with their character.
						DHShareItem[] conjuncted = goodItems [i].GetComponentsInChildren<DHShareItem> (true);				
						foreach (var ci in conjuncted) {

							ci.shareInformations.currentGame = goodItems [i].shareInformations.currentGame;
						}
					}
				}
			}

			// This reads the list again because destroyed characters may have left it. Every
			// remaining share item is then stamped with this game.
			itemCount = DHShareItem.shareItems.Count;
			for (int i = 0; i < itemCount; ++i) {
				if (DHShareItem.shareItems [i].shareInformations.currentGame != currentGame) {
					DHShareItem.shareItems [i].shareInformations.currentGame = currentGame;
				}
			}

			// Two lists: one of every share item in the scene and one of only the characters being
			// saved.
			ListOfSharedItems listOfSharedToRemove = new ListOfSharedItems (DHShareItem.shareItems);
			ListOfSharedItems listOfShared = new ListOfSharedItems (goodItems);
			// Removes the saved characters from every other game's .objects data, so each one is
			// stored in only one place.
			DeleteItemsFromSharable (info => {
				return listOfShared.ContainsPrefab (info);
			}, ref temp);
			// Removes every scene share item from other games' list files, so those games no
			// longer claim them in CheckIfSharableBelongsToScene.
			DeleteItemFromLists (info => {
                return listOfSharedToRemove.ContainsPrefab(info);
			}, ref temp);
			
			// Data and index are written to fresh temp files and registered for the move before
			// writing, so a failure never leaves half-written shared files.
			string tempDataFilename = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
			string tempMetaFilename = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());

			temp.Add (new TempFileData (tempDataFilename, Path.Combine (sharedContentPath, DHGameManager.Instance.GameName + ".objects")));
			temp.Add (new TempFileData (tempMetaFilename, Path.Combine (sharedContentPath, DHGameManager.Instance.GameName + ".objects.meta")));
			using (Stream streamData = File.Open (tempDataFilename, FileMode.Create, FileAccess.ReadWrite))
			using (Stream streamMeta = File.Open (tempMetaFilename, FileMode.Create, FileAccess.ReadWrite))
			using (BinaryWriter binaryData = new BinaryWriter (streamData))
			using (BinaryWriter binaryMeta = new BinaryWriter (streamMeta)) {
				
				//write data version					
				binaryMeta.Write (sharingVersion);
				
				// One buffer is reused for each character and cleared with SetLength(0) after its
				// bytes are copied.
				MemoryStream memory = new MemoryStream ();
				// Offsets are taken from the data stream length before each write. For example, a
				// first prefab of 300 bytes is stored at offset 0 and the next one starts at 304,
				// after the 4-byte length.
				for (int i = goodItems.Count, j = 0; j < i; j++) {
					FastSerializer.PrefabSerializer.SerializePrefab (goodItems [j].gameObject, memory, true);
					long initialDataLength = binaryData.BaseStream.Length;
					byte[] arr = memory.ToArray ();
					int size = arr.Length;
					binaryData.Write (size);
					binaryData.Write (arr, 0, size);
					
					// The meta record mirrors the layout that LoadSharableObjects and
					// GetSharablesMetaData read: offset, currentGame, originGame, objectID,
					// staticObjectID.
					binaryMeta.Write (initialDataLength);
					binaryMeta.Write (goodItems [j].shareInformations.currentGame);
					binaryMeta.Write (goodItems [j].shareInformations.originGame);
					binaryMeta.Write (goodItems [j].shareInformations.objectID);
					binaryMeta.Write (goodItems [j].shareInformations.staticObjectID);
					
					memory.SetLength (0);
					if (onlyExternal) {
						UnityEngine.Object.DestroyImmediate (goodItems [j].gameObject);
					}
				}
				
				memory.Close ();
				binaryData.Close ();
				binaryMeta.Close ();
			}
			
			return goodItems;
		}

		/// <summary>
		/// Closes the lock stream that Load or Save acquired, and clears it so the next
		/// IsSharingLocked opens a new one. A failure is logged and thrown again.
		/// </summary>
		private void Unlock ()
		{
			try
			{
				lockStream.Dispose();
				lockStream = null;
			}
			catch(Exception exc)
			{
				Debug.LogError("Can't close the lockfile!");
				throw exc;
			}
		}
		
		/// <summary>
		/// Lists *.objects.meta in path. Unless includeOwn is set, the first one named
		/// GameName.objects.meta is dropped.
		/// </summary>
		private List<string> GetObjectMetas(string path, bool includeOwn = false)
		{
			if (includeOwn) {
				return new List<string> (Directory.GetFiles (path, "*.objects.meta"));
			} else {
				List<string> files = new List<string> (Directory.GetFiles (path, "*.objects.meta"));
				for (int i = 0; i < files.Count; ++i) {
					if (Path.GetFileName (files [i]) == DHGameManager.Instance.GameName + ".objects.meta") {
						files.RemoveAt (i);
						break;
					}
				}
				return files;
			}
		}
		
		/// <summary>
		/// Parses the same index layout as LoadSharableObjects, but groups the records by index
		/// file path. An index file with another version, or with no records, adds no key.
		/// </summary>
		private Dictionary<string, List<BinaryData>> GetSharablesMetaData (bool includeOwn = false)
		{
			Dictionary<string, List<BinaryData>> dataList = new Dictionary<string, List<BinaryData>> ();
			List<string> metaFiles = GetObjectMetas (sharedContentPath, includeOwn);
			
			int count = metaFiles.Count;
			for (int i = 0; i < count; i++) {
				string fileName = metaFiles [i];
				BinaryReader metaBinary = new BinaryReader (new MemoryStream (File.ReadAllBytes (fileName)));
				int nMetaVersion = metaBinary.ReadInt32 ();
				if (nMetaVersion == 1) {
					// The targetFile stored here is the .objects path, while the dictionary key
					// stays the .meta path.
					string tmp = fileName.Remove (fileName.Length - INFO_EXTENSION_LENGHT);
					long metaStreamLength = metaBinary.BaseStream.Length;
					while (metaBinary.BaseStream.Position < metaStreamLength) {
						long targetPos = metaBinary.ReadInt64 ();
						DHShareItem.ShareInformation infos = new DHShareItem.ShareInformation () {
							currentGame = metaBinary.ReadString (),
							originGame = metaBinary.ReadString (),
							objectID = metaBinary.ReadInt32 (),
							staticObjectID = metaBinary.ReadInt32 ()
						};
						var bdata = new BinaryData () { infos = infos, position = targetPos, targetFile = tmp };
						// A key is added only once a record is read, so empty index files do not
						// appear in the result.
						if (!dataList.ContainsKey (fileName)) {
							dataList.Add (fileName, new List<BinaryData> ());
						}
						dataList [fileName].Add (bdata);
					}
				}
				metaBinary.Close ();
			}
			return dataList;
		}
		
		public class BinaryData
		{
			public string targetFile;
			public long position; 
			public DHShareItem.ShareInformation infos;
		}
		
		/// <summary>
		/// Rewrites each index that has at least one record matching shouldDelete. Kept records are
		/// copied into a compacted data stream and a new index. By default this game's own index is
		/// excluded. Results are staged as temp files, so nothing on disk changes until Save moves
		/// them.
		/// </summary>
		public void DeleteItemsFromSharable (Func<DHShareItem.ShareInformation, bool> shouldDelete, ref List<TempFileData> temp, bool includeOwn = false)
		{
			Dictionary<string, List<BinaryData>> dataList = GetSharablesMetaData (includeOwn);
			List<string> hadToDelete = new List<string> ();
			// A matching record is removed in place, and both the index and the cached count step
			// back so that no record is skipped.
			foreach (KeyValuePair<string, List<BinaryData>> kvp in dataList) {
				int count = kvp.Value.Count;
				for (int i = 0; i < count; i++) {
					if (shouldDelete (kvp.Value [i].infos)) {
						kvp.Value.RemoveAt (i);
						--i;
						--count;
						if (!hadToDelete.Contains (kvp.Key)) {
							hadToDelete.Add (kvp.Key);
						}
					}
				}
			}
			
			// Only files that lost a record are rewritten. Untouched files keep their bytes and
			// offsets.
			int deleteCount = hadToDelete.Count;
			for (int i = 0; i < deleteCount; i++) {
				string metaName = hadToDelete [i];
				// Strips ".meta" to reach the data file whose records are being copied.
				string dataName = metaName.Remove (metaName.Length - ".meta".Length);
				BinaryReader reader = new BinaryReader (new MemoryStream (File.ReadAllBytes (dataName)));
				BinaryWriter newDataWriter = new BinaryWriter (new MemoryStream ());
				BinaryWriter newMetaWriter = new BinaryWriter (new MemoryStream ());
				// The rebuilt index starts with the same version header that SaveSharableObjects
				// writes.
				newMetaWriter.Write (sharingVersion);
				var dataFiles = dataList [hadToDelete [i]];
				int localCount = dataFiles.Count;
				for (int j = 0; j < localCount; j++) {
					reader.BaseStream.Seek (dataFiles [j].position, SeekOrigin.Begin);
					int length = reader.ReadInt32 ();
									
					// New offsets are the compacted stream length before each copy, so kept
					// records are packed with no gaps.
					long targetPos = newDataWriter.BaseStream.Length;
					newDataWriter.Write (length);
					newDataWriter.Write (reader.ReadBytes (length));
					
					newMetaWriter.Write (targetPos);
					newMetaWriter.Write (dataFiles [j].infos.currentGame);
					newMetaWriter.Write (dataFiles [j].infos.originGame);
					newMetaWriter.Write (dataFiles [j].infos.objectID);
					newMetaWriter.Write (dataFiles [j].infos.staticObjectID);
				}

				reader.Close ();
				
				// tmpData receives the index bytes and goes to metaName, and tmpMeta receives the
				// data bytes and goes to dataName. Each temp file still reaches the right target.
				string tmpData = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
				string tmpMeta = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
				File.WriteAllBytes (tmpData, (newMetaWriter.BaseStream as MemoryStream).ToArray ());
				File.WriteAllBytes (tmpMeta, (newDataWriter.BaseStream as MemoryStream).ToArray ());
				temp.Add (new TempFileData (tmpData, metaName));
				temp.Add (new TempFileData (tmpMeta, dataName));
			}
		}
		
		/// <summary>
		/// Removes matching entries from other games' list files, and from this game's own only
		/// with includeOwn. A list that changes is staged as a temp file. The toDelete set is not
		/// used.
		/// </summary>
		public void DeleteItemFromLists (Func<DHShareItem.ShareInformation, bool> shouldDelete, ref List<TempFileData> temp, bool includeOwn = false)
		{
			HashSet<DHShareItem.ShareInformation> toDelete = new HashSet<DHShareItem.ShareInformation> ();
			// Non-game folders like SharedObjects are listed too, but they have no list file and
			// are skipped.
			string[] otherGamesDirs = GetOtherGamesPath (includeOwn);
			foreach (string gameDir in otherGamesDirs) {
				string listPath = Path.Combine (gameDir, SHARED_LIST);
				if (File.Exists (listPath)) {
					string jsonString = File.ReadAllText (listPath);
					if (jsonString.Length > 0) {
						var mListOfSharedItems = JsonUtility.FromJson<ListOfSharedItems> (jsonString);
						bool hadToDelete = false;
						int size = mListOfSharedItems.data.Count;
						for (int i = 0; i < size; ++i) {
							if (shouldDelete (mListOfSharedItems.data [i])) {
								hadToDelete = true;
								mListOfSharedItems.data.RemoveAt (i);
								--i;
								--size;
							}
						}
						// Only lists that actually lost an entry are rewritten.
						if (hadToDelete) {
							string tmp = Path.Combine (Application.temporaryCachePath, Path.GetRandomFileName ());
							File.WriteAllText (tmp, JsonUtility.ToJson (mListOfSharedItems));
							temp.Add (new TempFileData (tmp, listPath));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Pairs a staged temp file with the path it will replace. Save calls Move on each pair
		/// only after all writes have succeeded.
		/// </summary>
		public class TempFileData
		{
			string tempFile;
			string targetFile;
		
			public TempFileData (string tempFile, string targetFile)
			{
				this.tempFile = tempFile;
				this.targetFile = targetFile;
			}
		
			/// <summary>
			/// Deletes any existing target, then moves the temp file over it. If the move fails
			/// after the delete, the target is gone.
			/// </summary>
			public void Move ()
			{
				if (File.Exists (targetFile)) {
					File.Delete (targetFile);
				}
				File.Move (tempFile, targetFile);
			}
		}
		
		/// <summary>
		/// Lets components store private byte blobs in Other.data under integer ids. The blob has
		/// no header: each entry is an Int32 id, an Int32 length and that many bytes.
		/// </summary>
		public class StaticSaves
		{
			/// <summary>
			/// Each id maps to one target. AddListener throws ArgumentException for an id that is
			/// already registered.
			/// </summary>
			Dictionary<int, StaticSaveTarget> listeners = new Dictionary<int, StaticSaveTarget> ();

			public void AddListener (int id, StaticSaveTarget target)
			{			
				listeners.Add (id, target);
			}

			public void RemoveListener (int id)
			{			
				listeners.Remove (id);
			}

			/// <summary>
			/// Entries are written in dictionary enumeration order, and the length prefix lets
			/// LoadData skip over them. With no listeners the result is an empty array.
			/// </summary>
			public byte[] SaveData ()
			{
				MemoryStream memory = new MemoryStream ();
				
				BinaryWriter binary = new BinaryWriter (memory);
				foreach (var listener in listeners) {
					binary.Write (listener.Key);
					byte[] data = listener.Value.GetData ();
					binary.Write (data.Length);
					binary.Write (data);
				}
				var results = memory.ToArray ();
				binary.Close ();
				return results;
			}

			/// <summary>
			/// Reads entries until the stream ends. Entries whose id has no registered listener are
			/// read and discarded, so one component's missing listener does not shift the others'
			/// data.
			/// </summary>
			public void LoadData (byte[] data)
			{
				MemoryStream memory = new MemoryStream (data);
				BinaryReader binary = new BinaryReader (memory);
				while (memory.Position < memory.Length) {
					int id = binary.ReadInt32 ();
					int size = binary.ReadInt32 ();
					byte[] d = binary.ReadBytes (size);
					StaticSaveTarget target = null;
					if (listeners.TryGetValue (id, out target)) {
						target.SetData (d);
					}
				}
				var results = memory.ToArray ();
				binary.Close ();
			}

			/// <summary>
			/// Implemented by objects that keep state in Other.data. GetData is called during save
			/// and SetData with the same bytes on load.
			/// </summary>
			public interface StaticSaveTarget
			{
				void SetData (byte[] data);
				byte[] GetData ();
			}
		}
	}
}
