/*
 * Converts Sprite references to uint hashes when writing and back to sprites when reading, and
 * persists sprites that have no other home either as standalone PNG files or packed into shared
 * atlas PNGs. A hash is resolved in a fixed order: the session cache, the atlas manager, the local
 * reference table, then an external PNG with its ".settings" sidecar. The save and load events
 * drive the state. LoadEntrys rebuilds the atlas manager from AtlasData.json before each save or
 * load. During a save, Serialize queues small sprites, and AfterSave then packs the queue into
 * atlases and rewrites the JSON. The cache is cleared after each load.
 */
using SerializationUtilities;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace FastSerializer
{
	public class SpriteSerializer : ISerializationHandler
	{
		/// <summary>
		/// Set to the most recently constructed instance; Repack reads ExportPath through it when
		/// naming a new atlas file.
		/// </summary>
		public static SpriteSerializer Instance;

		/// <summary>
		/// Folder for standalone sprite PNGs and new atlas PNGs; Path.Combine throws if it is null,
		/// so it must be set before anything is exported.
		/// </summary>
		string exportPath;
		public string ExportPath
		{
			get
			{
				return exportPath;
			}
			set
			{
				exportPath = value;
			}
		}
		
		/// <summary>
		/// Stays null until LoadEntrys first runs on a before-save or before-load event, and every
		/// lookup and export goes through it.
		/// </summary>
		AtlassManager manager;
		/// <summary>
		/// Keyed by ulong but always filled with uint hashes; holds only sprites built from atlases
		/// or external files, not local references.
		/// </summary>
		Dictionary<ulong, Sprite> cached = new Dictionary<ulong, Sprite>();

		/// <summary>
		/// Registers the handler for Sprite with the base class. Because LoadEntrys runs before a
		/// save, Serialize queues sprites into a fresh manager, and AfterSave then flushes that
		/// queue.
		/// </summary>
		public SpriteSerializer() : base(typeof(Sprite))
		{
			Instance = this;

			Dollhouse.Core.DHSharing.Instance.onAfterSave += AfterSave;
			Dollhouse.Core.DHSharing.Instance.onBeforeSave += LoadEntrys;
			Dollhouse.Core.DHSharing.Instance.onBeforeLoad += LoadEntrys;
			Dollhouse.Core.DHSharing.Instance.onAfterLoad += () => { cached.Clear(); };
		}

		/// <summary>
		/// Export returns false when nothing was queued, so AtlasData.json is rewritten only when
		/// at least one sprite was packed.
		/// </summary>
		void AfterSave()
		{
			if (manager.Export())
			{
				string managerPath = System.IO.Path.Combine(Dollhouse.Core.DHGameManager.Instance.SharedFolder, "AtlasData.json");
				File.WriteAllText(managerPath, JsonUtility.ToJson(manager));
			}
		}

		/// <summary>
		/// Starts from an empty manager, so any queue built since the last call is dropped. The
		/// manager is replaced by the JSON contents only when the file exists and is non-empty.
		/// Initialize is still required because JsonUtility does not serialize the Dictionary
		/// lookups.
		/// </summary>
		public void LoadEntrys()
		{
			string managerPath = System.IO.Path.Combine(Dollhouse.Core.DHGameManager.Instance.SharedFolder, "AtlasData.json");
			manager = new AtlassManager();

			if (File.Exists(managerPath))
			{
				string json = File.ReadAllText(managerPath);
				if (json.Length > 0)
				{
					manager = JsonUtility.FromJson<AtlassManager>(json);
				}
			}
			manager.Initialize();
			AtlassManager.Atlass.ClearReferences();
			cached.Clear();
		}

		/// <summary>
		/// Writes the whole source texture, not just the sprite rect, as
		/// "&lt;name&gt;&lt;hash&gt;.png". The pivot is normalised by the texture size, so a pivot
		/// of (32,16) on a 64x64 texture is stored as (0.5,0.25). The sidecar holds three floats,
		/// x, y and then pixelsPerUnit, which HashToSprite and Deserialize read back in that order.
		/// Errors are logged, not thrown.
		/// </summary>
		public void ExportSprite(Sprite sprite, uint hash)
		{
			Texture2D tex = sprite.texture;
			string texturePath = Path.Combine(exportPath, sprite.name + hash + ".png");

			float x = sprite.pivot.x / tex.width;
			float y = sprite.pivot.y / tex.height;

			float scaleFactor = sprite.pixelsPerUnit;

			byte[] bytes = tex.EncodeToPNG();
			if (bytes != null)
			{
				try
				{
					File.WriteAllBytes(texturePath, bytes);

					BinaryWriter w = new BinaryWriter(new FileStream(texturePath + ".settings", FileMode.Create, FileAccess.Write));
					w.Write(x);
					w.Write(y);
					w.Write(scaleFactor);
					w.Close();

					ResourcesContainer.Instance.externalReferences.AddResourceToExternalTable(texturePath, hash);
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
				}
			}
            
		}

		/// <summary>
		/// Runs the same lookup chain as Deserialize without touching a stream, and returns null
		/// when nothing matches or loading fails.
		/// </summary>
		public Sprite HashToSprite(uint hash)
		{
			Sprite sprite = null;
			if (cached.TryGetValue(hash, out sprite))
			{
				return sprite;
			}
			sprite = manager.GetSprite(hash);
			if (sprite != null)
			{
				cached.Add(hash, sprite);
				return sprite;
			}
			sprite = (Sprite)ResourcesContainer.Instance.localReferences.GetReference(hash);
			if (sprite != null)
			{
				return sprite;
			}
			// An external entry is usable only when its ".settings" sidecar exists; a PNG alone is
			// skipped and the method returns null.
			ResourcesContainer.ExternalResourcesList.ObjectReference resource = ResourcesContainer.Instance.externalReferences.GetResource(hash);
			if (resource != null)
			{
				string settingsPath = resource.path + ".settings";
				if (File.Exists(settingsPath))
				{
					try
					{
						// The 2x2 size is a placeholder, because LoadImage resizes the texture to
						// the image. Apply(false, true) then drops the CPU-side copy after
						// compression.
						Texture2D t = new Texture2D(2, 2, TextureFormat.RGBAHalf, false);
						t.LoadImage(File.ReadAllBytes(resource.path));
						t.name = hash.ToString();
						t.anisoLevel = 0;
						t.filterMode = FilterMode.Bilinear;

						t.Compress(true);
						t.Apply(false, true);

						FileStream settingsFile = new FileStream(resource.path + ".settings", FileMode.Open, FileAccess.Read);
						BinaryReader r = new BinaryReader(settingsFile);
						float x = r.ReadSingle();
						float y = r.ReadSingle();
						float factor = r.ReadSingle();
						settingsFile.Close();

						// The sprite covers the full texture. It is named with the hash string, so
						// SpriteToHash and Serialize can recover the hash through uint.TryParse
						// when the local table does not know the sprite.
						Sprite sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(x, y), factor, 0, SpriteMeshType.Tight);
						sp.name = t.name;
						cached.Add(hash, sp);
						return sp;
					}
					catch (Exception e)
					{
						Debug.LogError(e.Message);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns 0 for null. A sprite known to the local table keeps that hash and is exported or
		/// queued as a side effect. Otherwise its name is parsed, and a name that is not a number
		/// gives 0.
		/// </summary>
		public uint SpriteToHash(Sprite sprite)
		{
			uint hash = 0;
			if (sprite != null)
			{
				hash = ResourcesContainer.Instance.localReferences.GetHash(sprite);
				if (hash != 0)
				{
					if (!sprite.texture.name.StartsWith("SpriteAtlas"))
					{
						// With atlassSize 1024 and padding 1, the limit is 1022 on each side. A
						// 1023x10 texture is therefore written as its own file, while a 1022x1022
						// one is queued for an atlas.
						if (sprite.texture.width > AtlassManager.Atlass.atlassSize - AtlassManager.Atlass.padding * 2 || sprite.texture.height > AtlassManager.Atlass.atlassSize - AtlassManager.Atlass.padding * 2)
						{
							ExportSprite(sprite, hash);
						}
						else
						{
							manager.AddToExportList(sprite, hash);
						}
					}
				}
				else uint.TryParse(sprite.name, out hash);
			}
			return hash;
		}
		
		/// <summary>
		/// Makes the same export-or-queue decision as SpriteToHash, but also requires a texture. It
		/// writes exactly one UInt32, and 0 stands for null or unresolvable.
		/// </summary>
		public override void Serialize(object obj, SerializationWriter writer)
		{
			Sprite sprite = obj as Sprite;
			uint hash = 0;
			if (sprite != null && sprite.texture != null)
			{
				hash = ResourcesContainer.Instance.localReferences.GetHash(sprite);
				if (hash != 0)
				{
					// When the texture name starts with this prefix, the sprite is neither
					// exported nor queued; only its hash is written.
					if (!sprite.texture.name.StartsWith("SpriteA"))
					{
						if (sprite.texture.width > AtlassManager.Atlass.atlassSize - AtlassManager.Atlass.padding * 2 || sprite.texture.height > AtlassManager.Atlass.atlassSize - AtlassManager.Atlass.padding * 2)
						{
							ExportSprite(sprite, hash);
						}
						else
						{
							manager.AddToExportList(sprite, hash);
						}
					}
				}
				else uint.TryParse(sprite.name, out hash);
			}
			writer.writer.Write(hash);
		}

		/// <summary>
		/// Every exit path, whether a cache hit, a load or a failure, calls reader.IgnorePattern
		/// once before returning.
		/// </summary>
		public override object Deserialize(object obj, SerializationReader reader)
		{
			uint hash = reader.reader.ReadUInt32();
			if (hash != 0)
			{
				Sprite sp = null;
				if (cached.TryGetValue(hash, out sp))
				{
					reader.IgnorePattern();
					return sp;
				}
				sp = manager.GetSprite(hash);
				if (sp != null)
				{
					cached.Add(hash, sp);
					reader.IgnorePattern();
					return sp;
				}
				// Hits in the local table are not cached, so the same hash is looked up there
				// again on each read.
				sp = (Sprite)ResourcesContainer.Instance.localReferences.GetReference(hash);
				if (sp != null)
				{
					reader.IgnorePattern();
					return sp;
				}
				ResourcesContainer.ExternalResourcesList.ObjectReference resource = ResourcesContainer.Instance.externalReferences.GetResource(hash);
				if (resource != null)
				{
					string settingsPath = resource.path + ".settings";
					if (File.Exists(settingsPath))
					{
						try
						{
							Texture2D t = new Texture2D(2, 2);
							t.LoadImage(File.ReadAllBytes(resource.path));
							t.name = hash.ToString();
							t.anisoLevel = 0;
							t.filterMode = FilterMode.Bilinear;

							t.Compress(true);
							t.Apply(false, true);

							FileStream settingsFile = new FileStream(resource.path + ".settings", FileMode.Open, FileAccess.Read);
							BinaryReader r = new BinaryReader(settingsFile);
							float x = r.ReadSingle();
							float y = r.ReadSingle();
							float factor = r.ReadSingle();
							settingsFile.Close();

							Sprite sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(x, y), factor, 0, SpriteMeshType.Tight);
							sprite.name = t.name;
							// The cache was checked at the top of this call, so Add does not meet
							// an existing key here.
							cached.Add(hash, sprite);
							reader.IgnorePattern();
							return sprite;
						}
						catch (Exception e)
						{
							Debug.LogError(e.Message);
						}
					}
				}
			}
			reader.IgnorePattern();
			return null;
		}

		/// <summary>
		/// Only the atlasses list survives the JSON round trip. The export queue and its hash set
		/// live only between LoadEntrys and AfterSave.
		/// </summary>
		[Serializable]
		public class AtlassManager
		{
			[SerializeField]
			public List<Atlass> atlasses = new List<Atlass>();
			List<Atlass.AtlassEntry> toExport = new List<Atlass.AtlassEntry>();
			HashSet<uint> toExportHashes = new HashSet<uint>();

			public AtlassManager()
			{
			}

			/// <summary>
			/// The first atlas whose entryDict holds the hash wins. For the current game, the
			/// original sprite and its texture are also removed from both local reference maps;
			/// atlases of other games are returned without that removal. The hash variable is
			/// reused for the texture lookup, but the entry was already fetched, so the index
			/// returned does not change.
			/// </summary>
			public Sprite GetSprite(uint hash)
			{
				Atlass.AtlassEntry entry = null;
				foreach (Atlass atlass in atlasses)
				{
					if (atlass.entryDict.TryGetValue(hash, out entry))
					{
						if (atlass.gameID == Dollhouse.Core.DHGameManager.Instance.gameHash)
						{
							UnityEngine.Object reference = null;
							if (ResourcesContainer.Instance.localReferences.hashToObject.TryGetValue(hash, out reference))
							{
								ResourcesContainer.Instance.localReferences.hashToObject.Remove(hash);
								ResourcesContainer.Instance.localReferences.objectToHash.Remove(reference);
								Sprite sprite = reference as Sprite;
								if (ResourcesContainer.Instance.localReferences.objectToHash.TryGetValue(sprite.texture, out hash))
								{
									ResourcesContainer.Instance.localReferences.hashToObject.Remove(hash);
									ResourcesContainer.Instance.localReferences.objectToHash.Remove(sprite.texture);
								}
							}
						}
						return atlass.GetSprite(entry.textureIndexInAtlass);
					}
				}
				return null;
			}

			/// <summary>
			/// Duplicates are skipped when the hash is already queued or already packed in an atlas
			/// of the current game; entries in other games' atlases do not block queuing.
			/// </summary>
			public void AddToExportList(Sprite sprite, uint hash)
			{
				if (toExportHashes.Contains(hash))
				{
					return;
				}
				foreach (Atlass atlass in atlasses)
				{
					if (atlass.gameID == Dollhouse.Core.DHGameManager.Instance.gameHash && atlass.entryDict.ContainsKey(hash))
					{
						return;
					}
				}
				Atlass.AtlassEntry entry = new Atlass.AtlassEntry();
				entry.sprite = sprite;
				entry.textureHash = hash;
				toExport.Add(entry);
				toExportHashes.Add(hash);
			}

			/// <summary>
			/// Current-game atlases are tried in list order. Each round offers every pending entry
			/// to the head atlas, then dequeues and repacks it, and a new atlas is created when
			/// none remain. Callers queue only sprites whose padded size is at most atlassSize.
			/// </summary>
			public bool Export()
			{
				if (toExport.Count == 0)
				{
					return false;
				}
				uint gameHash = Dollhouse.Core.DHGameManager.Instance.gameHash;
				Queue<Atlass> available = new Queue<Atlass>();
				foreach (Atlass atlass in atlasses)
				{
					if (atlass.gameID == gameHash)
					{
						available.Enqueue(atlass);
					}
				}
				while (toExport.Count > 0)
				{
					if (available.Count == 0)
					{
						Atlass newAtlass = new Atlass(gameHash);
						newAtlass.Initialize();
						available.Enqueue(newAtlass);
						atlasses.Add(newAtlass);
					}
					int count = toExport.Count;
					for (int i = 0; i < count; i++)
					{
						// After RemoveAt(i), decrementing i and count makes the next pending entry
						// land at the same index. With pending entries [A,B,C], if A fits, B is
						// tried next at index 0.
						if (available.Peek().TryAddEntry(toExport[i]))
						{
							toExport.RemoveAt(i);
							i--;
							count--;
						}
					}
					available.Dequeue().Repack();
				}
				toExport.Clear();
				toExportHashes.Clear();
				return true;
			}

			/// <summary>
			/// JsonUtility does not serialize Dictionary fields, so each atlas's entryDict must be
			/// rebuilt from its entrys list after loading.
			/// </summary>
			public void Initialize()
			{
				foreach (Atlass atlass in atlasses)
				{
					atlass.Initialize();
				}
			}

			[Serializable]
			public class Atlass
			{
				public const int atlassSize = 1024;
				public const int padding = 1;

				/// <summary>
				/// The entry count recorded at the last Initialize or LoadAtlass. GetSprite
				/// compares it with the cached list length to decide whether to reload.
				/// </summary>
				[NonSerialized]
				public int spritesLength;
				/// <summary>
				/// Set by Repack to the hash of the atlas's first entry. It keys loadedAtlasses and
				/// forms part of the PNG file name.
				/// </summary>
				public uint ID;
				public uint gameID;
				public Dictionary<uint, AtlassEntry> entryDict;
				public List<AtlassEntry> entrys = new List<AtlassEntry>();
				public string texturePath = string.Empty;
				public GuillotinePacking packer = new GuillotinePacking(atlassSize, atlassSize);
				List<AtlassEntry> newEntrys = new List<AtlassEntry>();

				/// <summary>
				/// Static, so it is shared by every manager and survives LoadEntrys; it maps an
				/// atlas ID to its loaded sprites.
				/// </summary>
				static Dictionary<uint, SpriteList> loadedAtlasses = new Dictionary<uint, SpriteList>();

				public Atlass()
				{
				}

				public Atlass(uint thisGameID)
				{
					gameID = thisGameID;
				}

				public void Initialize()
				{
					spritesLength = entrys.Count;
					entryDict = new Dictionary<uint, AtlassEntry>();
					for (int i = 0; i < spritesLength; i++)
					{
						entryDict.Add(entrys[i].textureHash, entrys[i]);
					}
				}

				/// <summary>
				/// When more than ten atlases are loaded, it keeps the first ten in enumeration
				/// order and drops the rest from the map.
				/// </summary>
				public static void ClearReferences()
				{
					if (loadedAtlasses.Count > 10)
					{
						List<uint> toRemove = new List<uint>();
						int index = 0;
						foreach (KeyValuePair<uint, SpriteList> pair in loadedAtlasses)
						{
							index++;
							if (index > 10)
							{
								toRemove.Add(pair.Key);
							}
						}
						foreach (uint key in toRemove)
						{
							loadedAtlasses.Remove(key);
						}
					}
				}

				/// <summary>
				/// Rebuilds every sprite from the atlas PNG. Each packed rect is shrunk by padding
				/// on all sides, so (0,0,66,34) becomes (1,1,64,32). If the ID was already loaded,
				/// the old sprites are destroyed and replaced.
				/// </summary>
				SpriteList LoadAtlass()
				{
					SpriteList list = new SpriteList();
					bool alreadyLoaded = loadedAtlasses.ContainsKey(ID);
					list.length = spritesLength = entrys.Count;

					Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA4444, false);
					texture.name = texturePath;
					texture.LoadImage(File.ReadAllBytes(texturePath));

					Sprite[] sprites = new Sprite[spritesLength];
					for (int i = 0; i < spritesLength; i++)
					{
						Rect rect = entrys[i].rect;
						rect.x += padding;
						rect.y += padding;
						rect.width -= padding * 2;
						rect.height -= padding * 2;
						sprites[i] = Sprite.Create(texture, rect, entrys[i].pivot, entrys[i].pixelsPerUnit, 0, SpriteMeshType.FullRect);
						sprites[i].name = entrys[i].textureHash.ToString();
					}
					texture.Compress(true);
					texture.Apply(false, true);
					list.sprites = sprites;

					if (!alreadyLoaded)
					{
						loadedAtlasses.Add(ID, list);
					}
					else
					{
						Sprite[] oldSprites = loadedAtlasses[ID].sprites;
						for (int i = 0; i < oldSprites.Length; i++)
						{
							UnityEngine.Object.DestroyImmediate(oldSprites[i]);
						}
						loadedAtlasses[ID] = list;
					}
					return list;
				}

				/// <summary>
				/// Loads the atlas when it is absent from the static map or its cached length
				/// differs from spritesLength. An index outside 0..spritesLength-1 returns null.
				/// </summary>
				public Sprite GetSprite(int index)
				{
					SpriteList list = null;
					if (!loadedAtlasses.TryGetValue(ID, out list))
					{
						list = LoadAtlass();
					}
					else if (list.length != spritesLength)
					{
						list = LoadAtlass();
					}
					if (index < 0 || index >= spritesLength)
					{
						return null;
					}
					return list.sprites[index];
				}

				/// <summary>
				/// Asks the packer for the texture size plus the padding on both sides, so 64x32
				/// becomes 66x34. A zero-height result means the entry did not fit. Accepted
				/// entries stay staged in newEntrys until Repack runs.
				/// </summary>
				public bool TryAddEntry(AtlassEntry entry)
				{
					Rect rect = packer.Insert(entry.sprite.texture.width + padding * 2, entry.sprite.texture.height + padding * 2, false, GuillotinePacking.FreeRectChoiceHeuristic.RectBestAreaFit, GuillotinePacking.GuillotineSplitHeuristic.SplitMinimizeArea);
					if (rect.height == 0)
					{
						return false;
					}
					entry.rect = rect;
					newEntrys.Add(entry);
					return true;
				}

				/// <summary>
				/// Starts from the existing PNG, or from a transparent 1024x1024 texture when the
				/// atlas has no file yet. It then copies each new sprite's whole texture inside its
				/// padded rect, which requires readable source textures, and writes the PNG.
				/// Returns early when nothing new was staged.
				/// </summary>
				public void Repack()
				{
					int existingCount = 0;
					if (entrys != null)
					{
						existingCount = entrys.Count;
					}
					int newCount = newEntrys.Count;
					if (newCount == 0)
					{
						return;
					}

					Texture2D atlasTexture = null;
					if (texturePath != string.Empty)
					{
						Texture2D loaded = new Texture2D(2, 2, TextureFormat.RGBA32, false);
						loaded.LoadImage(File.ReadAllBytes(texturePath));
						atlasTexture = new Texture2D(loaded.width, loaded.height, TextureFormat.RGBA4444, false);
						atlasTexture.name = texturePath;
						atlasTexture.SetPixels32(loaded.GetPixels32());
						UnityEngine.Object.DestroyImmediate(loaded);
					}
					else
					{
						atlasTexture = new Texture2D(atlassSize, atlassSize, TextureFormat.RGBA4444, false);
						atlasTexture.name = "newEmpty";
						Color32 clear = Color.clear;
						int pixelCount = atlassSize * atlassSize;
						Color32[] pixels = new Color32[pixelCount];
						for (int i = 0; i < pixelCount; i++)
						{
							pixels[i] = clear;
						}
						atlasTexture.SetPixels32(pixels);
					}

					for (int i = 0; i < newCount; i++)
					{
						Sprite sprite = newEntrys[i].sprite;
						newEntrys[i].pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
						newEntrys[i].pixelsPerUnit = sprite.pixelsPerUnit;
						if (existingCount > 0)
						{
							// Every entry of an atlas shares one atlasID: the hash of the first
							// entry ever packed into it.
							newEntrys[i].atlasID = entrys[0].textureHash;
						}
						else
						{
							newEntrys[i].atlasID = newEntrys[0].textureHash;
						}
						// The new entries continue after the existing ones. With 3 existing
						// entries, two new ones get 3 and 4, which matches their positions after
						// AddRange and the indices LoadAtlass uses.
						newEntrys[i].textureIndexInAtlass = existingCount + i;
						atlasTexture.SetPixels((int)newEntrys[i].rect.x + padding, (int)newEntrys[i].rect.y + padding, sprite.texture.width, sprite.texture.height, sprite.texture.GetPixels());
					}
					atlasTexture.Apply();

					ID = newEntrys[0].atlasID;
					if (texturePath == string.Empty)
					{
						// The path is fixed on the first repack only, and later repacks overwrite
						// the same file.
						texturePath = Path.Combine(SpriteSerializer.Instance.ExportPath, Dollhouse.Core.DHGameManager.Instance.GameName + ID + ".png");
					}
					atlasTexture.Apply();
					File.WriteAllBytes(texturePath, atlasTexture.EncodeToPNG());
					UnityEngine.Object.DestroyImmediate(atlasTexture, true);

					entrys.AddRange(newEntrys);
					newEntrys.Clear();
					GC.Collect();
				}

				class SpriteList
				{
					public int length;
					public Sprite[] sprites;
				}

				/// <summary>
				/// The sprite field is not serialized and is used only while packing; everything
				/// else persists in AtlasData.json.
				/// </summary>
				[Serializable]
				public class AtlassEntry
				{
					[NonSerialized]
					public Sprite sprite;
					public uint textureHash;
					public uint atlasID;
					public int textureIndexInAtlass;
					public Rect rect;
					public Vector2 pivot;
					public float pixelsPerUnit;
				}
			}
		}
	}
}
