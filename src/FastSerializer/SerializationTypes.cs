/*
 * Builds a process-wide registry on Startup by scanning the public types of loaded assemblies.
 * Each kept type gets a uint ID hashed from its full name. Each direct subclass of
 * ISerializationHandler is instantiated once and indexed both by the ID of the type it handles and
 * by that type's hash code. SerializationWriter and SerializationReader look handlers up here by
 * Type, so Startup must run before any object is written or read. The maps are static and shared
 * by every caller.
 */
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Linq;
namespace FastSerializer {
	public static class SerializationTypes
	{

        private static Dictionary<uint, ISerializationHandler> IDToSerializationHandlers = new Dictionary<uint, ISerializationHandler>();
        private static Dictionary<int, ISerializationHandler> typeToSerializationHandler= new Dictionary<int, ISerializationHandler>();
        private static Dictionary<uint, Type> IDToType = new Dictionary<uint, Type>();
        private static Dictionary<Type, uint> typeToID = new Dictionary<Type, uint>();


        /// <summary>
        /// Polynomial string hash: start at 23, then for each char multiply by 31 and add the char
        /// code, wrapping on overflow in the default unchecked context. For "AB": 23*31+65 = 778,
        /// then 778*31+66 = 24184.
        /// </summary>
        public static uint Hash(string text)
        {
            uint hash = 23;
            foreach (var it in text)
                hash = hash * 31 + it;

            return hash;
        }

        

		public static uint HashType(Type type)
		{
			return Hash (type.FullName);
		}

		/// <summary>
		/// Yields types lazily. Assemblies whose full name contains Editor, mscorlib or
		/// Newtonsoft.Json are skipped, and an assembly whose GetExportedTypes throws contributes
		/// no types instead of stopping the scan.
		/// </summary>
		public static IEnumerable<System.Type> GetAllTypes()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			
			foreach (var assembly in assemblies)
			{

				#region removed

				if (assembly.FullName.Contains("Editor")) continue;



				if (assembly.FullName.Contains("mscorlib")) continue;
				if (assembly.FullName.Contains("Newtonsoft.Json")) continue;
				#endregion

				Type[] types = new Type[0];
				try
				{
					types = assembly.GetExportedTypes();
				}
				catch { }

				foreach (var type in types)
				{
					yield return type;
				}
			}
		}

        /// <summary>
        /// True once at least one handler is registered. If a scan finds none, every later Startup
        /// call scans again.
        /// </summary>
        public static bool Initialized()
        {
            return IDToSerializationHandlers.Count != 0;
        }

        private static void Setup()
        {
            // Clearing first lets Setup rebuild all four maps from scratch.
            IDToSerializationHandlers.Clear();
            typeToSerializationHandler.Clear();
            typeToID.Clear();
            IDToType.Clear();

            foreach (var type in GetAllTypes())
            {
                if (!type.IsPublic) continue;
                if (type.IsAbstract) continue;

                if (type.IsNotPublic) continue;

                if (type.IsInterface) continue;
                if (!type.IsVisible) continue;

                if (type.IsEnum) continue;
                string typeName = type.FullName;
                // These filters are substring checks on the full name, so they also drop any
                // handler class whose name contains one of these words.
                if (typeName.Contains("Linq")) continue;
                if (typeName.Contains("Parse")) continue;
                if (typeName.Contains("Threading")) continue;
                //ignore some type
                if (typeName.Contains("Networking")) continue;
                if (typeName.Contains("System.Net")) continue;
                if (typeName.Contains("EventSystems")) continue;

                //ignore namespaces
                if (typeName.Contains("Mono.Security")) continue;
                if (typeName.Contains("System.ComponentModel")) continue;
                if (typeName.Contains("System.IO")) continue;
                if (typeName.Contains("System.Diagnostics")) continue;
                if (typeName.Contains("System.Net")) continue;
                if (typeName.Contains("System.Security")) continue;
                if (typeName.Contains("System.Text")) continue;
                if (typeName.Contains("YoutubeExtractor")) continue;
                if (typeName.Contains("SRDebugger")) continue;
                if (typeName.Contains(".ICSharpCode")) continue;

                uint nameHash = HashType(type);
                // On an ID clash the first type seen keeps the ID and the later one gets none:
                // GetID returns 0 for it, and if it is a handler it is never registered.
                if (IDToType.ContainsKey(nameHash)) continue;

                typeToID.Add(type, nameHash);
                IDToType.Add(nameHash, type);

                // Only direct subclasses are picked up, and each needs a public parameterless
                // constructor for Activator.CreateInstance.
                if (type.BaseType == typeof(ISerializationHandler))
                {
                    ISerializationHandler seria = (ISerializationHandler)Activator.CreateInstance(type);
                    // A second handler for the same serialized type ID is logged as an error and
                    // dropped; the first one stays registered.
                    if (!IDToSerializationHandlers.ContainsKey(seria.GetSerializedTypeID()))
                    {
                        IDToSerializationHandlers.Add(seria.GetSerializedTypeID(), seria);
                        // GetHandler(Type) looks handlers up by this same GetHashCode value of the
                        // handled type.
                        typeToSerializationHandler.Add(seria.GetSerializedType().GetHashCode(), seria);

                    }
                    else
                    {
                        UnityEngine.Debug.LogError(string.Concat("Serializer class already defined for ", type));
                    }
                }
            }
        }

        public static ISerializationHandler GetHandler(uint ID)
        {
            ISerializationHandler hand;
            if (IDToSerializationHandlers.TryGetValue(ID, out hand))
            {
                return hand;
            }
            return null;
        }

        /// <summary>
        /// Returns null when nothing is registered under the type's hash code. The writer then
        /// throws, and so does the reader's GetObject.
        /// </summary>
        public static ISerializationHandler GetHandler(Type type)
        {
            ISerializationHandler handler;
            if (typeToSerializationHandler.TryGetValue(type.GetHashCode(), out handler))
            {
                return handler;
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when the type was filtered out or lost an ID clash.
        /// </summary>
        public static uint GetID(Type type)
        {
            uint ID;
            if (typeToID.TryGetValue(type, out ID))
            {
                return ID;
            }
            return 0;
        }

        public static Type GetType(uint ID)
        {
            Type val;
            if (IDToType.TryGetValue(ID, out val))
            {
                return val;
            }
            return null;
        }

        /// <summary>
        /// Does nothing once handlers are registered, so it can be called repeatedly.
        /// </summary>
        public static void Startup()
        {

            if (!Initialized())
            {
                Setup();

            }
        }
    }

}
