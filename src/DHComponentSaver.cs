/*
 * Saves and restores the serializable state of one DHMonoBehaviour through Json.NET, as ASCII
 * bytes. GetData serializes it with settings built in Awake, whose contract resolver drops Unity
 * object references, members of sealed types and members declared on DHMonoBehaviour itself.
 * SetData fills the existing component in place and then, if it implements StaticLoaded, calls
 * LoadedStaticData so it can react to the new values.
 */
using System.Text;
using Dollhouse.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class DHComponentSaver : StaticSaverBase
{
    public DHMonoBehaviour component;
    JsonSerializerSettings settings;

    protected override void Awake()
    {
        base.Awake();
        // Settings are only created here, so GetData depends on Awake having run first.
        settings = new JsonSerializerSettings()
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new DynamicContractResolver()
        };
    }

    public override void SetData(byte[] data)
    {
        // PopulateObject writes onto the existing instance, so members absent from the JSON keep
        // their current values.
        JsonConvert.PopulateObject(Encoding.ASCII.GetString(data), component);
        if (typeof(StaticLoaded).IsAssignableFrom(component.GetType()))
            (component as StaticLoaded).LoadedStaticData();
    }


    public override byte[] GetData()
    {
        return Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(component, settings));
    }



    public interface StaticLoaded
    {
        void LoadedStaticData();
    }

    public class DynamicContractResolver : DefaultContractResolver
    {
        protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);

            System.Type unityObject = typeof(Object);

            // This filter already removes Unity object types and members of sealed declaring
            // types; the loop below repeats those tests and adds two more.
            properties = properties.Where(p => !p.PropertyType.IsSubclassOf(unityObject) && !p.DeclaringType.IsSealed).ToList();

            //Secondary not performing checking Basically dont serialize this propriety and is children
            for (int i = 0; i < properties.Count; i++)
            {
                if (properties[i].PropertyType.IsSubclassOf(unityObject))
                {
                    properties.RemoveAt(i);
                    i--;
                }

                if (properties[i].DeclaringType.IsSealed)
                {
                    properties.RemoveAt(i);
                    i--;
                }

                // Members declared on DHMonoBehaviour itself are removed, so only members added by
                // subclasses are saved.
                if (properties[i].DeclaringType == typeof(DHMonoBehaviour))
                {
                    properties.RemoveAt(i);
                    i--;
                    continue;
                }
                // An array is dropped when its element type is a Unity object, an array or sealed;
                // value types count as sealed, so an int[] field, for example, is never saved.
                if (properties[i].PropertyType.IsArray)
                {
                    var elementType = properties[i].PropertyType.GetElementType();
                    if (elementType.IsSubclassOf(unityObject) || elementType.IsSealed || elementType.IsArray )
                    {
                        properties.RemoveAt(i);
                        i--;
                    }
                }
            }

            return properties;
        }
    }

}
