/*
 * Writes objects to a BinaryWriter as named fields: the field name as a length-prefixed string,
 * the value in BinaryWriter's binary form, then the 4-byte end-value marker. Objects go into
 * blocks framed by start and end markers around a presence flag, so SerializationReader.GetObject
 * and IgnoreField can find where each block ends. Handlers call SetValue and SetObject from their
 * Serialize methods, and SetObject calls a handler found through SerializationTypes, so writing
 * recurses through nested objects.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
namespace FastSerializer

{
    public class SerializationWriter
    {

        // used on object serialization
        public BinaryWriter writer;
        //we use:
        //pattern for value ~_+
        //pattern for object start @_+
        //pattern for object end &_+

        private const int patternLength = 3;
        private const string endValue = "~_+";
        private const string startObject = "@_+";
        /// <summary>
        /// Public so reader-side handlers can stop their field loop when the name they read equals
        /// this marker, as DHIdentifierSerializer does.
        /// </summary>
        public const string endObject = "&_+";

        /// <summary>
        /// Used to route Component-typed values to the instance-ID path instead of a handler.
        /// </summary>
        private Type componentType = typeof(Component);

        public SerializationWriter(BinaryWriter writer)
        {
            this.writer = writer;
        }



        #region Serializer
        /// <summary>
        /// Name, then one byte for the bool, then the marker. GetBool reads the byte and skips the
        /// 4-byte marker.
        /// </summary>
        public void SetValue(string name, bool value)
        {

            writer.Write(name);
            writer.Write(value);
            writer.Write(endValue);
        }
        public void SetValue(string name, byte value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, char value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, decimal value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, double value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, float value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, long value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, ulong value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        /// <summary>
        /// SetValue("ID", 5) writes 0x02 'I' 'D', the four little-endian bytes of 5, then 0x03 '~'
        /// '_' '+': 11 bytes in all.
        /// </summary>
        public void SetValue(string name, int value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, uint value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }
        public void SetValue(string name, short value)
        {
            writer.Write(name);
            writer.Write(value);

            writer.Write(endValue);
        }

        public void SetValue(string name, string value)
        {
            // A null string is stored as an empty one, so it reads back as empty, not null.
            if (value == null)
            {
                value = string.Empty;
            }
            writer.Write(name);
            writer.Write(value);
            writer.Write(endValue);
        }




        // ARRAYS

        public void SetValue(string name, bool[] value)
        {
            // A null array writes nothing, not even its name. The field is absent from the stream,
            // and a name-driven reading loop leaves the target's value untouched.
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            // The count comes first so the reader can size the array before reading elements.
            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, byte[] value)
        {
            if (value == null) return;
            writer.Write(name);
            writer.Write(value.Length);
            // Write(byte[]) writes the raw bytes with no prefix of its own, so the length written
            // above is the only count.
            writer.Write(value);
            writer.Write(endValue);
        }

        /// <summary>
        /// Stores only the first len bytes and records len as the count. For example, a 1024-byte
        /// buffer with len 10 writes 10 bytes.
        /// </summary>
        public void SetValue(string name, byte[] value, int len)
        {
            if (value == null) return;

            writer.Write(name);
            writer.Write(len);
            writer.Write(value, 0, len);
            writer.Write(endValue);
        }

        public void SetValue(string name, char[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, decimal[] value)
        {
            if (value == null) return;

            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, double[] value)
        {
            if (value == null) return;
            writer.Write(name);


            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, float[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, long[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, ulong[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, int[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        /// <summary>
        /// Unnamed form: no name is written. Null becomes a count of 0 plus the marker, so
        /// GetIntArray reads an empty array instead of running into the next field.
        /// </summary>
        public void SetValue(int[] value)
        {
            if (value == null)
            {
                writer.Write(0);
                writer.Write(endValue);
                return;
            }
            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, uint[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        /// <summary>
        /// Same as the unnamed int[] form: no name, and null is written as an empty uint array.
        /// </summary>
        public void SetValue(uint[] value)
        {
            if (value == null)
            {
                writer.Write(0);
                writer.Write(endValue);
                return;
            }
            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, short[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, ushort[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        public void SetValue(string name, string[] value)
        {
            if (value == null) return;
            writer.Write(name);

            int valueLength = value.Length;

            writer.Write(valueLength);
            for (int i = 0; i < valueLength; i += 1)
            {
                // Each element carries its own length prefix.
                writer.Write(value[i]);
            }
            writer.Write(endValue);
        }

        /// <summary>
        /// Writes a named object block. For null this is the start marker, false, then the end
        /// marker. For an array it is start, true, the int32 length, each element as its own block
        /// (null elements as start/false/end) or each enum element as a bare int32, then end.
        /// Anything else goes to the private SetObject.
        /// </summary>
        public void SetObject(string name, object obj, ISerializationHandler hand = null)
        {
            writer.Write(name);
            if (obj == null)
            {
                StartObject();
                writer.Write(false);
                EndObject();
                return;
            }

            Type type = obj.GetType();

            if (type.IsArray)
            {
                StartObject();
                writer.Write(true);
                Type elementType = type.GetElementType();

                // Jagged arrays get only start, true and end, which GetObject reads back as null.
                if (!elementType.IsArray)
                {
                    Array arrayObj = (Array)obj;
                    int length = arrayObj.Length;
                    writer.Write(length);

                    if (!elementType.IsEnum)
                    {
                        for (int i = 0; i < length; i += 1)
                        {
                            object value = arrayObj.GetValue(i);
                            if (value != null)
                            {
                                // Elements are written with the declared element type, not their
                                // runtime type, so the handler lookup and Component check use
                                // elementType.
                                SetObject(value, hand, elementType);
                            }
                            else
                            {
                                StartObject();
                                writer.Write(false);
                                EndObject();
                            }
                        }
                    }

                    else for (int i = 0; i < length; i += 1)
                        {
                            object value = arrayObj.GetValue(i);
                            writer.Write((int)value);
                        }
                }
                EndObject();
            }
            else SetObject(obj, hand, type);
        }

        /// <summary>
        /// Writes the start marker and true, then the body, then the end marker. Without a supplied
        /// handler, Component-typed values are stored as their instance ID (0 when obj is not a
        /// Component), which the reader resolves through PrefabSerializer.componentsInstances.
        /// Other types use the handler registered for them. A supplied handler bypasses the
        /// Component check.
        /// </summary>
        private void SetObject(object obj, ISerializationHandler handler = null, Type type = null)
        {
            StartObject();
            writer.Write(true);
            if (handler == null)
            {
                if (componentType.IsAssignableFrom(type))
                {
                    int id = 0;
                    var component = obj as Component;
                    if (component != null)
                    {
                        id = component.GetInstanceID();
                    }
                    writer.Write(id); 
                    EndObject();
                    return;
                }
                handler = SerializationTypes.GetHandler(type);
            }
            
            if (handler != null)
            {
                handler.Serialize(obj, this);
            }
            else {
                // By the time this throws, the start marker and flag are already in the stream.
                throw new Exception("Could not find serializer for " + type.Name);
            }
            EndObject();
        }


        /// <summary>
        /// Public so handlers can frame their own nested data. Each marker takes 4 bytes.
        /// </summary>
        public void StartObject()
        {
            writer.Write(startObject);
        }

        public void EndObject()
        {
            writer.Write(endObject);
        }

        public void EndValue()
        {
            writer.Write(endValue);
        }

        #endregion
    }
}
