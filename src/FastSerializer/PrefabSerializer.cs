/*
 * Turns a GameObject hierarchy into a binary stream and rebuilds it. Prefab mirrors the transform
 * tree. PrefabSerializer writes each node's name, its children depth-first, its GameObject
 * settings, its local transform and per-component blobs produced by registered handlers.
 * DeserializePrefab first recreates the objects, then adds components and records them in the
 * static componentsInstances map keyed by their saved instance IDs, and only then hands each blob
 * to its handler. PlayMakerFSMSerializer is one such handler: it saves an FSM as JSON with object
 * references swapped for integer IDs, resolves most IDs through that map during load, and defers
 * references named with "R_" and the active state until onAfterLoad fires.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using System.Linq;
using System.Text;

namespace FastSerializer
{
	/// <summary>
	/// Handler for PlayMakerFSM components. Pending work is kept in instance lists between
	/// Deserialize calls and the next AfterLoad, so one instance must serve the whole load.
	/// </summary>
	public class PlayMakerFSMSerializer : ISerializationHandler
	{
		private Type componentType = typeof(Component);
		/// <summary>
		/// Parallel to gameObjectsIds: entry i is an "R_" variable waiting for the DHIdentifier ID
		/// at index i.
		/// </summary>
		private List<HutongGames.PlayMaker.FsmGameObject> gameObjects = new List<HutongGames.PlayMaker.FsmGameObject> ();
		/// <summary>
		/// Parallel to componentsIds, holding deferred "R_" component variables in the same way.
		/// </summary>
		private List<HutongGames.PlayMaker.FsmObject> components = new List<HutongGames.PlayMaker.FsmObject> ();
		private List<int> gameObjectsIds = new List<int> ();
		private List<int> componentsIds = new List<int> ();
		LZF compressor = new LZF ();

		/// <summary>
		/// One entry per deserialized FSM, applied and cleared in AfterLoad.
		/// </summary>
		private List<RestoreData> restoreDatas = new List<RestoreData> ();

		private class RestoreData
		{
			public PlayMakerFSM target;
			public string state;
		}

		/// <summary>
		/// Each constructed instance adds its own AfterLoad to the onAfterLoad event.
		/// </summary>
		public PlayMakerFSMSerializer () : base(typeof(PlayMakerFSM))
		{
			DHSharing.Instance.onAfterLoad += AfterLoad;
		}

		/// <summary>
		/// Maps every DHIdentifier found by ID, keeping the first one on duplicate IDs. It then
		/// assigns the deferred "R_" references and leaves unmatched ones unchanged. Components are
		/// fetched with GetComponent of the variable's ObjectType on the matched object. States are
		/// set only after all references exist, and every list is cleared so the next load starts
		/// empty.
		/// </summary>
		void AfterLoad ()
		{
			Dictionary<int,DHIdentifier> ids = new Dictionary<int, DHIdentifier> ();

			List<DHIdentifier> allDhIds = DHUtilities.FindAllComponentsOfType<DHIdentifier> ();

			for (int i = 0; i < allDhIds.Count; i++) {
				if (!ids.ContainsKey (allDhIds [i].ID))
					ids.Add (allDhIds [i].ID, allDhIds [i]);
			}

			int gameObjectsCount = gameObjects.Count;
			for (int i = 0; i < gameObjectsCount; i++) {
				DHIdentifier ident = null;
				if (ids.TryGetValue (gameObjectsIds [i], out ident)) {
					gameObjects [i].Value = ident.gameObject;
				}
			}
			gameObjectsCount = components.Count;
			for (int i = 0; i < gameObjectsCount; i++) {
				DHIdentifier ident = null;
				if (ids.TryGetValue (componentsIds [i], out ident)) {
					components [i].Value = ident.GetComponent (components [i].ObjectType);
				}
			}

			// i holds the count and j walks the list.
			for (int i = restoreDatas.Count, j = 0; j < i; j++) {
				restoreDatas [j].target.SetState (restoreDatas [j].state);
			}
			restoreDatas.Clear ();
			gameObjects.Clear ();
			gameObjectsIds.Clear ();
			components.Clear ();
			componentsIds.Clear ();
		}

		/// <summary>
		/// Returns 0 for an empty variable. An "R_" name gives the DHIdentifier ID, or 0 without
		/// one. Otherwise it gives the transform's instance ID, which is the ID PrefabSerializer
		/// stores at slot 0 of each node, so loading can map it back to the recreated transform.
		/// </summary>
		int GenerateGameObjectID (HutongGames.PlayMaker.FsmGameObject gameObject)
		{
			if (gameObject.Value == null) {
				return 0;
			} else {
				if (gameObject.Name.StartsWith ("R_")) {
					DHIdentifier identifier = gameObject.Value.GetComponent<DHIdentifier> ();
					if (identifier != null) {
						return identifier.ID;
					}
				} else {
					return gameObject.Value.transform.GetInstanceID ();
				}
			}
			return 0;
		}

		/// <summary>
		/// Component references use the same split as GenerateGameObjectID. Sprites, AudioClips and
		/// other assets are stored as a uint hash cast to int; the (uint) casts on load give back
		/// the same bits. Returns 0 for an empty variable, or for an "R_" component without a
		/// DHIdentifier.
		/// </summary>
		int GenerateObjectID (HutongGames.PlayMaker.FsmObject obj)
		{
			if (obj.Value == null) {
				return 0;
			} else {
				Type type = obj.ObjectType;
				if (type.IsSubclassOf (componentType)) {
					if (obj.Name.StartsWith ("R_")) {
						DHIdentifier identifier = DHUtilities.GetIdentifier (obj.Value as Component);
						if (identifier != null) {
							return identifier.ID;
						}
					} else {
						return obj.Value.GetInstanceID ();
					}
				} else {
					if (type == typeof(Sprite)) {
						return (int)(SpriteSerializer.Instance.SpriteToHash (obj.Value as Sprite));
					} else if (type == typeof(AudioClip)) {
						return (int)(AudioClipSerializer.Instance.ClipToHash (obj.Value as AudioClip));
					} else {
						return (int)(ResourcesContainer.Instance.localReferences.GetHash (obj.Value));
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// An "R_" name defers to AfterLoad. Otherwise the id is looked up among components created
		/// for this prefab, and the owning GameObject is used. If the lookup misses, the value is
		/// left as it was.
		/// </summary>
		void FillFsmGameObject (HutongGames.PlayMaker.FsmGameObject gameObject, int id)
		{
			if (gameObject.Name.StartsWith ("R_")) {
				gameObjects.Add (gameObject);
				gameObjectsIds.Add (id);
			} else {
				Component component = null;
				if (PrefabSerializer.componentsInstances.TryGetValue (id, out component)) {
					gameObject.Value = component.gameObject;
				}
			}
		}

		/// <summary>
		/// Resolves one array element of the given type. For a component type, it returns null when
		/// the id is not in componentsInstances.
		/// </summary>
		UnityEngine.Object GetObject (int id, Type refType)
		{
			if (refType.IsSubclassOf (componentType)) {
				Component val = null;
				if (PrefabSerializer.componentsInstances.TryGetValue (id, out val))
					return val;
			} else {
				if (refType == typeof(Sprite)) {
					uint hash = (uint)id;
					return SpriteSerializer.Instance.HashToSprite (hash);
				} else if (refType == typeof(AudioClip)) {
					uint hash = (uint)id;
					return AudioClipSerializer.Instance.HashToClip (hash);
				} else {
					uint hash = (uint)id;
					return ResourcesContainer.Instance.localReferences.GetReference (hash);
				}
			}
			return null;
		}

		/// <summary>
		/// Inverse of the single-argument GenerateObjectID. It is chosen by the variable's
		/// ObjectType, so that type must be the same as at save for the id to be read the right
		/// way.
		/// </summary>
		void FillFSMObject (HutongGames.PlayMaker.FsmObject obj, int id)
		{
			Type type = obj.ObjectType;
			if (type.IsSubclassOf (componentType)) {
				if (obj.Name.StartsWith ("R_")) {
					components.Add (obj);
					componentsIds.Add (id);
				} else {
					Component component = null;
					if (PrefabSerializer.componentsInstances.TryGetValue (id, out component)) {
						obj.Value = component;
					}
				}
			} else {
				if (type == typeof(Sprite)) {
					uint hash = (uint)id;
					obj.Value = SpriteSerializer.Instance.HashToSprite (hash);
				} else if (type == typeof(AudioClip)) {
					uint hash = (uint)id;
					obj.Value = AudioClipSerializer.Instance.HashToClip (hash);
				} else {
					uint hash = (uint)id;
					obj.Value = ResourcesContainer.Instance.localReferences.GetReference (hash);
				}
			}
		}

		/// <summary>
		/// Array-element variant: it has no "R_" handling and no null check, because FsmArray
		/// already writes 0 for null elements.
		/// </summary>
		int GenerateObjectID (HutongGames.PlayMaker.FsmObject obj, Type refType)
		{
			if (refType.IsSubclassOf (componentType)) {
				return obj.Value.GetInstanceID ();
			} else {
				if (refType == typeof(Sprite)) {
					return (int)(SpriteSerializer.Instance.SpriteToHash (obj.Value as Sprite));
				} else if (refType == typeof(AudioClip)) {
					return (int)(AudioClipSerializer.Instance.ClipToHash (obj.Value as AudioClip));
				} else {
					return (int)(ResourcesContainer.Instance.localReferences.GetHash (obj.Value));
				}
			}
		}

		/// <summary>
		/// Flattens one FSM array into IDs, one per element. For example, a 3-element GameObject
		/// array gives 3 IDs. Element types that are not UnityEngine.Object give an empty array, so
		/// they add nothing to the combined "arrays" list.
		/// </summary>
		int[] FsmArray (HutongGames.PlayMaker.FsmArray array)
		{
			int length = array.Length;
			Type refType = array.RealType ().GetElementType ();
			if (refType == typeof(GameObject)) {
				int[] ids = new int[length];
				for (int i = 0; i < length; i++) {
					GameObject obj = array.Get (i) as GameObject;
					if (obj == null) {
						ids [i] = 0;
					} else {
						ids [i] = obj.transform.GetInstanceID ();
					}
				}
				return ids;
			} else if (refType.IsSubclassOf (typeof(UnityEngine.Object))) {
				int[] ids = new int[length];
				for (int i = 0; i < length; i++) {
					UnityEngine.Object obj = array.Get (i) as UnityEngine.Object;
					if (obj == null) {
						ids [i] = 0;
					} else {
						ids [i] = GenerateObjectID ((HutongGames.PlayMaker.FsmObject)obj, refType);
					}
				}
				return ids;
			}
			return new int[0];
		}

		/// <summary>
		/// Reads array.Length entries starting at index and advances index past them, so all arrays
		/// share one flat id list. This needs the same arrays in the same order with the same
		/// lengths and element types as at save. A 0 or an id that is not found leaves the element
		/// untouched.
		/// </summary>
		void FillFsmArray (int[] allIds, ref int index, HutongGames.PlayMaker.FsmArray array)
		{
			int length = array.Length;
			Type refType = array.RealType ().GetElementType ();
			if (refType == typeof(GameObject)) {
				for (int i = 0; i < length; i++) {
					if (allIds [index] == 0) {
						index++;
					} else {
						Component component = null;
						if (PrefabSerializer.componentsInstances.TryGetValue (allIds [index], out component)) {
							array.Set (i, component.gameObject);
						}
						index++;
					}
				}
			} else if (refType.IsSubclassOf (typeof(UnityEngine.Object))) {
				for (int i = 0; i < length; i++) {
					if (allIds [index] == 0) {
						index++;
					} else {
						array.Set (i, GetObject (allIds [index], refType));
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Object references are nulled before JsonUtility.ToJson and put back right after, so the
		/// JSON holds no references and the live FSM is unchanged. The references are written
		/// separately as "refs" and "orefs", in variable order.
		/// </summary>
		public override void Serialize (object obj, SerializationWriter writer)
		{
			var comp = obj as PlayMakerFSM;

			//serialize gameObjectVariables
			var gameobjects = comp.Fsm.Variables.GameObjectVariables;
			int gameObjectsLength = gameobjects.Length;
			var ids = new int[gameObjectsLength];
			var values = new UnityEngine.GameObject[gameObjectsLength];
			for (int i = 0; i < gameObjectsLength; i++) {
				ids [i] = GenerateGameObjectID (gameobjects [i]);
				values [i] = gameobjects [i].Value;
				gameobjects [i].Value = null;
			}

			//serialize objectVariables
			var objects = comp.Fsm.Variables.ObjectVariables;
			int objectsLength = objects.Length;
			var oids = new int[objectsLength];
			var ovalues = new UnityEngine.Object[objectsLength];
			for (int i = 0; i < objectsLength; i++) {
				oids [i] = GenerateObjectID (objects [i]);
				ovalues [i] = objects [i].Value;
				objects [i].Value = null;
			}

			//serialize Fsm
			writer.SetValue ("FsmData", JsonUtility.ToJson (comp.Fsm));

			//restore objects data
			for (int i = 0; i < gameObjectsLength; i++) {
				gameobjects [i].Value = values [i];
			}
			for (int i = 0; i < objectsLength; i++) {
				objects [i].Value = ovalues[i];
			}

			//save ids
			writer.SetValue ("refs", ids);
			writer.SetValue ("orefs", oids);


			List<int> arrayIds = new List<int> ();
			var farrays = comp.Fsm.Variables.ArrayVariables;
			// Concatenated in ArrayVariables order; FillFsmArray relies on this order.
			for (int i = 0; i < farrays.Length; i++) {
				arrayIds.AddRange (FsmArray (farrays [i]));
			}

			writer.SetValue ("arrays", arrayIds.ToArray ());
			writer.SetValue ("ActiveStateName", comp.Fsm.ActiveStateName);
		}

		/// <summary>
		/// Reads named fields until the "&amp;_+" name and skips unknown names with IgnoreField.
		/// "refs", "orefs" and "arrays" index into comp.Fsm, so they must come after "FsmData", as
		/// Serialize writes them. A RestoreData is queued even when no state name was read.
		/// </summary>
		public override object Deserialize (object obj, SerializationReader reader)
		{
			var comp = obj as PlayMakerFSM;

			RestoreData data = new RestoreData ();
			data.target = comp;

			while (true) {
				var type = reader.reader.ReadString ();
				if (type == "FsmData") {
					comp.SetFsm(JsonUtility.FromJson<HutongGames.PlayMaker.Fsm>(reader.GetString()));
				} else if (type == "refs") {
					int[] ids = reader.GetIntArray ();
					var length = ids.Length;
					var gameobjects = comp.Fsm.Variables.GameObjectVariables;
					for (int i = 0; i < length; i++) {
						// Zero means the variable was empty at save and is left as is.
						if (ids [i] == 0) {
							continue;
						}
						FillFsmGameObject (gameobjects [i], ids [i]);
					}
				} else if (type == "arrays") {
					int[] allIds = reader.GetIntArray ();

					int index = 0;
					var farrays = comp.Fsm.Variables.ArrayVariables;
					for (int i = 0; i < farrays.Length; i++) {
						FillFsmArray (allIds, ref index, farrays [i]);
					}
				} else if (type == "orefs") {
					int[] ids = reader.GetIntArray ();
					var length = ids.Length;
					var objects = comp.Fsm.Variables.ObjectVariables;
					for (int i = 0; i < length; i++) {
						if (ids [i] == 0) {
							continue;
						}
						FillFSMObject (objects [i], ids [i]);
					}
				} else if (type == "ActiveStateName") {
					data.state = reader.GetString ();
				} else if (type == "&_+") {
					break;
				} else {
					reader.IgnoreField ();
				}
			}
			restoreDatas.Add (data);
			return comp;
		}
	}

	/// <summary>
	/// One node of the saved tree. componentsInstanceIDS has one more entry than componentsTypeIDS
	/// and componentsData, because slot 0 is the Transform. totalChildCount is set only on load and
	/// is used as the dictionary capacity.
	/// </summary>
	public class Prefab
	{
		public UnityEngine.Transform transform;
		public Prefab[] childrens;
		public int[] componentsInstanceIDS;
		public uint[] componentsTypeIDS;
		public byte[][] componentsData;
		public UnityEngine.Component[] componentsInstances;
		public int totalChildCount;

		/// <summary>
		/// With fillChildrens, it wraps child transforms recursively and skips DontSave children,
		/// and also DontSaveInBuild children when ignoreDontSaveInBuild is set. Without it,
		/// childrens stays null until Deserialize fills it.
		/// </summary>
		public Prefab (UnityEngine.Transform target, bool fillChildrens = false)
		{
			transform = target;
			if (fillChildrens) {
				var length = target.childCount;
				var tmp = new List<Prefab> ();
				for (int i = 0; i < length; i++) {
					var child = target.GetChild (i);
					if ((child.gameObject.hideFlags & HideFlags.DontSave) == HideFlags.DontSave) {
						continue;
					}
					if (PrefabSerializer.ignoreDontSaveInBuild && (child.gameObject.hideFlags & HideFlags.DontSaveInBuild) == HideFlags.DontSaveInBuild) {
						continue;
					}
					tmp.Add (new Prefab (child, true));
				}

				childrens = tmp.ToArray ();
			}
		}

	}

	public class PrefabSerializer
	{
		#region StaticVariables
		/// <summary>
		/// Maps each saved instance ID to the component created for it during the current
		/// DeserializePrefab call. It is static so that handlers can resolve references.
		/// </summary>
		public static Dictionary<int, UnityEngine.Component> componentsInstances;
		public static bool ignoreDontSaveInBuild = false;
		#endregion

		#region StaticMethods
		/// <summary>
		/// Post-order: children get their components before the parent. Saved ID i+1 pairs with
		/// type ID i, since ID 0 is the Transform. Slots with type 0 get no component and are not
		/// registered. Dictionary.Add throws if a saved ID repeats.
		/// </summary>
		static void AddComponents (Prefab pref)
		{
			var length = pref.childrens.Length;
			for (int i = 0; i < length; i++) {
				AddComponents (pref.childrens [i]);
			}
			length = pref.componentsTypeIDS.Length;
			pref.componentsInstances = new UnityEngine.Component[length];

			componentsInstances.Add (pref.componentsInstanceIDS [0], pref.transform);

			var go = pref.transform.gameObject;
			for (int i = 0; i < length; i++) {
				if (pref.componentsTypeIDS [i] == 0) {
					continue;
				}
				pref.componentsInstances [i] = go.AddComponent (SerializationTypes.GetType (pref.componentsTypeIDS [i]));
				componentsInstances.Add (pref.componentsInstanceIDS [i + 1], pref.componentsInstances [i]);
			}
		}

		/// <summary>
		/// Runs after AddComponents has finished for the whole tree, so a handler can resolve
		/// references to any object in the prefab, including ones later in the tree. A nonzero type
		/// ID without a handler throws.
		/// </summary>
		static void FillComponentsValues (Prefab pref)
		{
			var length = pref.childrens.Length;
			for (int i = 0; i < length; i++) {
				FillComponentsValues (pref.childrens [i]);
			}
			length = pref.componentsInstances.Length;
			for (byte i = 0; i < length; i++) {
				if (pref.componentsTypeIDS [i] == 0) {
					continue;
				}
				var compType = SerializationTypes.GetType (pref.componentsTypeIDS [i]);
				var componentHandler = SerializationTypes.GetHandler (pref.componentsTypeIDS [i]);
				if (componentHandler != null) {
					// Each blob gets its own reader, and the handler reads its fields from there.
					var ms = new MemoryStream (pref.componentsData [i]);
					componentHandler.Deserialize (pref.componentsInstances [i], new SerializationReader (new BinaryReader (ms)));
					ms.Close ();
				} else {
					Debug.Log (pref.componentsTypeIDS [i]);
					throw(new System.Exception ("Could not find handler for " + compType));
				}
			}
		}
		#endregion

		/// <summary>
		/// The Export flag is left set on AudioClipSerializer after this call.
		/// </summary>
		public static void SerializePrefab (UnityEngine.GameObject gameObject, System.IO.Stream stream, bool exportResources = false)
		{ 
			AudioClipSerializer.Instance.Export = exportResources;
			var pref = new Prefab (gameObject.transform, true);
			var prefabSerializer = new PrefabSerializer ();
			var binWriter = new BinaryWriter (stream);
			var writer = new SerializationWriter (binWriter);

			prefabSerializer.Serialize (pref, writer);
			writer.EndObject ();
		}

		/// <summary>
		/// The root is kept inactive while components are added and filled, so added components are
		/// not enabled before their data arrives. It then gets back the activeSelf that Deserialize
		/// read from the stream.
		/// </summary>
		public static UnityEngine.GameObject DeserializePrefab (System.IO.Stream stream)
		{
			var pSerializer = new PrefabSerializer ();
			var binReader = new BinaryReader (stream);
			var reader = new SerializationReader (binReader);
			var pref = pSerializer.Deserialize (reader);
			var active = pref.transform.gameObject.activeSelf;
			pref.transform.gameObject.SetActive (false);
			// Replacing the map drops entries from any earlier load.
			componentsInstances = new Dictionary<int, UnityEngine.Component> (pref.totalChildCount);
			AddComponents (pref);
			FillComponentsValues (pref);
			pref.transform.gameObject.SetActive (active);
			return pref.transform.gameObject;
		}

		static public void CleanStaticData ()
		{
			if (componentsInstances != null) {
				componentsInstances.Clear ();
			}
		}

		/// <summary>
		/// Writes the node in this order: name, child count, each child in full, then activeSelf,
		/// tag, layer, hideFlags as one byte, isStatic, position (3 floats), rotation (x, y, z, w),
		/// scale (3 floats), and finally the component block. Deserialize must read in exactly this
		/// order.
		/// </summary>
		public void Serialize (Prefab prefab, SerializationWriter writer)
		{
			var childrenLength = prefab.childrens.Length;
	
			var tr = prefab.transform;
			var go = tr.gameObject;
			writer.writer.Write(prefab.transform.name);
			writer.writer.Write(childrenLength);

			for (int i = 0; i < childrenLength; i++) {
				Serialize (prefab.childrens [i], writer);
			}

			writer.writer.Write(go.activeSelf);
			writer.writer.Write(go.tag);
			writer.writer.Write(go.layer);
			writer.writer.Write((byte)go.hideFlags);
			writer.writer.Write(go.isStatic);

			var position = tr.localPosition;
			writer.writer.Write(position.x);
			writer.writer.Write(position.y);
			writer.writer.Write(position.z);
			var rotation = tr.localRotation;
			writer.writer.Write(rotation.x);
			writer.writer.Write(rotation.y);
			writer.writer.Write(rotation.z);
			writer.writer.Write(rotation.w);
			var scale = tr.localScale;
			writer.writer.Write(scale.x);
			writer.writer.Write(scale.y);
			writer.writer.Write(scale.z);

			// Slot 0 is the Transform, which is saved only by instance ID. Type IDs and data use
			// index i-1. For example, a node with a Transform and two other components writes 3
			// IDs, 2 type IDs and 2 blobs.
			var components = prefab.transform.GetComponents<UnityEngine.Component> ();
			var compLength = components.Length;
			var instancesIDS = new int[compLength];
			var typesIDS = new uint[compLength - 1];
			var datas = new byte[compLength - 1][];
			instancesIDS [0] = components [0].GetInstanceID ();

			// One buffer is reused for every component and truncated after each blob is copied
			// out.
			MemoryStream memStream = new MemoryStream ();

			for (int i = 1; i < compLength; i++) {
				// Missing (null) or HideInInspector components are written as type 0 with an empty
				// blob, and their instance ID stays 0. Loading skips them.
				if (components [i] != null && ((components [i].hideFlags & HideFlags.HideInInspector) != HideFlags.HideInInspector)) {
					instancesIDS [i] = components [i].GetInstanceID ();
					var type = components [i].GetType ();
					var serializationHandler = SerializationTypes.GetHandler (type);
					if (serializationHandler != null) { 
						var compWriter = new SerializationWriter (new BinaryWriter (memStream));
						typesIDS [i - 1] = SerializationTypes.GetID (type);
						SerializationTypes.GetHandler (type).Serialize (components [i], compWriter);
						compWriter.EndObject ();
						datas [i - 1] = memStream.ToArray ();

						memStream.SetLength (0);
					} else {
						Debug.Log ("Error serializing -" + components [i]);
						typesIDS [i - 1] = 0;
						datas [i - 1] = new byte[0];
						throw(new System.Exception ("Could not find serializer for " + type));
					}
				} else {
					if (components [i] == null) {
						Debug.Log ("Error serializing -" + prefab.transform.gameObject + " is having a null component!!");
					}
					typesIDS [i - 1] = 0;
					datas [i - 1] = new byte[0];
				}
			}

			// Each block is a byte-length prefix followed by the raw ints in memory byte order.
			// Deserialize divides the length by 4 to size the array.
			var len = compLength * sizeof(int);
			var idsBytes = new byte[len];
			System.Buffer.BlockCopy(instancesIDS, 0, idsBytes, 0, len);
			writer.writer.Write(len);
			writer.writer.Write(idsBytes);

			len = (compLength - 1) * sizeof(uint);
			var typesBytes = new byte[len];
			System.Buffer.BlockCopy(typesIDS, 0, typesBytes, 0, len);
			writer.writer.Write(len);
			writer.writer.Write(typesBytes);

			var dataLen = compLength - 1;

			writer.writer.Write(dataLen);

			// Each component blob is written with its length first, so the reader can take exactly
			// that many bytes.
			for (int i = 0; i < dataLen; i++) {
				writer.writer.Write(datas [i].Length);
				writer.writer.Write(datas [i]);
			}
		}

		/// <summary>
		/// The GameObject is created as soon as its name is read. Children are read before the
		/// node's own fields, matching Serialize, and are parented with SetParent(false) so their
		/// saved local transforms are kept.
		/// </summary>
		public Prefab Deserialize (SerializationReader reader)
		{
			var obj = new UnityEngine.GameObject (reader.reader.ReadString ());
			var prefab = new Prefab (obj.transform);
			var childrenLength = reader.reader.ReadInt32 ();

			prefab.childrens = new Prefab[childrenLength];
			for (int i = 0; i < childrenLength; i++) {
				prefab.childrens [i] = Deserialize (reader);
			}
			// Counts this node plus all descendants' counts, then adds the number of component
			// slots read below. For example, a child with one extra component counts 2, and a root
			// with one such child and no extra component counts 1 + 2 + 0 = 3.
			prefab.totalChildCount = 1;

			if (prefab.childrens != null) {
				if (childrenLength > 1)
					prefab.transform.hierarchyCapacity = childrenLength;
				
				for (int i = 0; i < childrenLength; i++) {
					prefab.childrens [i].transform.SetParent (prefab.transform, false);
					prefab.totalChildCount += prefab.childrens [i].totalChildCount;
				}
			}
			var active = reader.reader.ReadBoolean ();
			if (!active) {
				obj.SetActive (false);
			}

			// Default values such as "Untagged", layer 0, no hideFlags and not static are not
			// assigned, because a new GameObject already has them.
			var tag = reader.reader.ReadString ();
			if (tag != "Untagged") {
				obj.tag = tag;
			}

			var layer = reader.reader.ReadInt32 ();
			if (layer != 0) {
				obj.layer = layer;
			}

			var hideFlags = reader.reader.ReadByte ();
			if (hideFlags != 0) {
				obj.hideFlags = (HideFlags)hideFlags;
			}

			var isStatic = reader.reader.ReadBoolean ();
			if (isStatic) {
				obj.isStatic = true;
			}

			prefab.transform.localPosition = new Vector3 (reader.reader.ReadSingle (), reader.reader.ReadSingle (), reader.reader.ReadSingle ());
			prefab.transform.localRotation = new Quaternion (reader.reader.ReadSingle (), reader.reader.ReadSingle (), reader.reader.ReadSingle (), reader.reader.ReadSingle ());
			prefab.transform.localScale = new Vector3 (reader.reader.ReadSingle (), reader.reader.ReadSingle (), reader.reader.ReadSingle ());

			// Three length-prefixed sections follow: instance IDs, type IDs, then a blob count
			// with each blob length-prefixed.
			var len = reader.reader.ReadInt32 ();
			var barray = reader.reader.ReadBytes (len);
			var lenints = len / sizeof(int);
			prefab.componentsInstanceIDS = new int[lenints];
			System.Buffer.BlockCopy(barray, 0, prefab.componentsInstanceIDS, 0, len);

			len = reader.reader.ReadInt32 ();
			barray = reader.reader.ReadBytes (len);
			lenints = len / sizeof(uint);
			prefab.componentsTypeIDS = new uint[lenints];
			System.Buffer.BlockCopy(barray, 0, prefab.componentsTypeIDS, 0, len);

			len = reader.reader.ReadInt32 ();
			prefab.componentsData = new byte[len][];
			prefab.totalChildCount += len;
			for (int i = 0; i < len; i++) {
				var l = reader.reader.ReadInt32 ();
				prefab.componentsData [i] = reader.reader.ReadBytes (l);
			}

			return prefab;
		}
	}
}
