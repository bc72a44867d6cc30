/*
 * Reads back the binary stream written by SerializationWriter. Every value is followed by a 4-byte
 * marker, so each GetX call reads the raw value with BinaryReader and then jumps over the marker
 * without checking it. Field names are read by the calling handler directly through the public
 * reader. GetObject mirrors the writer's object block (start marker, presence flag, body, end
 * marker) and sends it to a Component instance lookup, array rebuilding or a registered handler.
 * IgnoreField and IgnorePattern let handlers step over data they don't use.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace FastSerializer
{
    public class SerializationReader
    {

        // used on object serialization
        public BinaryReader reader;

        // used on object serialization
        private const int patternLength = 3;
        /// <summary>
        /// BinaryWriter writes each marker as a length byte of 3 followed by three ASCII chars, 4
        /// bytes in all. That is why every skip below moves patternLength + 1. These strings must
        /// match the ones in SerializationWriter.
        /// </summary>
        private const string endValue = "~_+";
        private const string startObject = "@_+";
        private const string endObject = "&_+";

        /// <summary>
        /// Cached so GetObject can test whether a requested type is a Component, or derives from
        /// one, and take the instance-ID path.
        /// </summary>
        private Type componentType = typeof(Component);

        public SerializationReader(BinaryReader reader)
        {
            this.reader = reader;
        }

        public void IgnoreField()
        {
            int startObjectCount = 0;
            int endObjectCount = 0;

            while (true)
            {
                byte b = reader.ReadByte();
                if (b == patternLength)
                {
                    string pattern = new string(reader.ReadChars(3));

                    switch (pattern)
                    {
                        case startObject:
                            startObjectCount++;
                            break;
                        case endObject:

                            endObjectCount++;
                            if (startObjectCount == endObjectCount) return;
                            break;
                        case endValue:
                            if(startObjectCount == 0 && endObjectCount == 0) return;
                            break;
                        default:
                            // Not a marker: step back over the three chars so scanning resumes at
                            // the byte right after the 3, where a real marker may begin.
                            reader.BaseStream.Position -= patternLength;
                            break;
                    }
                }
            }
        }


        #region Deserializer

        /// <summary>
        /// Like every scalar getter below, this reads the value in BinaryReader's format (a bool is
        /// 1 byte) and then advances 4 bytes past the end-value marker. The caller must already
        /// have read the field name.
        /// </summary>
        public bool GetBool()
        {
            bool obj = reader.ReadBoolean();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public byte GetByte()
        {
            byte obj = reader.ReadByte();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public char GetChar()
        {
            // ReadChar decodes one character, which may span more than one byte in the reader's
            // encoding, so reader and writer must use the same encoding.
            char obj = reader.ReadChar();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public decimal GetDecimal()
        {
            // A decimal occupies 16 bytes before the marker.
            decimal obj = reader.ReadDecimal();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public double GetDouble()
        {
            double obj = reader.ReadDouble();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public float GetFloat()
        {
            float obj = reader.ReadSingle();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public long GetLong()
        {
            long obj = reader.ReadInt64();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public ulong GetULong()
        {
            ulong obj = reader.ReadUInt64();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public Int32 GetInt()
        {
            Int32 obj = reader.ReadInt32();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public UInt32 GetUInt()
        {
            UInt32 obj = reader.ReadUInt32();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public Int16 GetShort()
        {
            Int16 obj = reader.ReadInt16();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public UInt16 GetUShort()
        {
            UInt16 obj = reader.ReadUInt16();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public string GetString()
        {
            // The string carries its own 7-bit encoded length prefix, so its size in bytes varies
            // with its content.
            string obj = reader.ReadString();
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }


        // ARRAY

        public bool[] GetBoolArray()
        {
            // Arrays are stored as an int32 count, that many elements, then one end-value marker.
            // A negative count throws when the array is allocated.
            int length = reader.ReadInt32();

            bool[] obj = new bool[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadBoolean();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public byte[] GetByteArray()
        {
            byte[] obj = reader.ReadBytes(reader.ReadInt32());
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        /// <summary>
        /// Same layout as GetByteArray, but it also returns the count through len, matching the
        /// writer's SetValue(name, bytes, len).
        /// </summary>
        public byte[] GetByteArray(ref int len)
        {
            len = reader.ReadInt32();
            byte[] obj = reader.ReadBytes(len);
            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public char[] GetCharArray()
        {
            // ReadChars counts characters, not bytes, which matches the writer's per-char Write
            // loop.
            char[] obj = reader.ReadChars(reader.ReadInt32());
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public decimal[] GetDecimalArray()
        {
            int length = reader.ReadInt32();

            decimal[] obj = new decimal[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadDecimal();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public double[] GetDoubleArray()
        {

            int length = reader.ReadInt32();

            double[] obj = new double[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadDouble();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public float[] GetFloatArray()
        {

            int length = reader.ReadInt32();

            float[] obj = new float[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadSingle();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public long[] GetLongArray()
        {
            int length = reader.ReadInt32();

            long[] obj = new long[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadInt64();
            }
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public ulong[] GetULongArray()
        {
            int length = reader.ReadInt32();

            ulong[] obj = new ulong[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadUInt64();
            }
            reader.BaseStream.Position += patternLength + 1;

            return obj;
        }

        public int[] GetIntArray()
        {

            int length = reader.ReadInt32();

            int[] obj = new int[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadInt32();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public uint[] GetUIntArray()
        {
            int length = reader.ReadInt32();
            uint[] obj = new uint[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadUInt32();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public short[] GetShortArray()
        {
            int length = reader.ReadInt32();

            short[] obj = new short[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadInt16();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public ushort[] GetUShortArray()
        {
            int length = reader.ReadInt32();

            ushort[] obj = new ushort[length];

            for (int i = 0; i < length; i += 1)
            {
                obj[i] = reader.ReadUInt16();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        public string[] GetStringArray()
        {
            int length = reader.ReadInt32();

            string[] obj = new string[length];

            for (int i = 0; i < length; i += 1)
            {
                // Each string element has its own length prefix, so elements are read one by one.
                obj[i] = reader.ReadString();
            }

            reader.BaseStream.Position += patternLength + 1;
            return obj;
        }

        /// <summary>
        /// Reads one object block as written by SerializationWriter.SetObject after its name: start
        /// marker, a bool that is false for null, the body, then the end marker. When target is
        /// given, it is the instance a handler fills or the array reused for array types. When hand
        /// is given, it replaces the registry lookup.
        /// </summary>
        public object GetObject(Type type, ISerializationHandler hand = null, object target = null)
        {
            // Consume the start-object marker.
            IgnorePattern();


            if (reader.ReadBoolean())
            {
                ISerializationHandler handler = hand;
                // Components are not rebuilt: the body holds only an instance ID, and GetInt's
                // skip also consumes the end-object marker that follows it.
                if (componentType.IsAssignableFrom(type))
                {
                    int id = GetInt();
                    // The writer stores 0 when there was no component. Both 0 and an ID not found
                    // in PrefabSerializer.componentsInstances yield null.
                    if (id != 0)
                    {
                        Component comp = null;
                        if (PrefabSerializer.componentsInstances.TryGetValue(id, out comp))
                        {
                            return comp;
                        }
                    }

                    return null;
                }
                else if (type.IsArray)
                {
                    Type elementType = type.GetElementType();

                    // For jagged arrays the writer stores no length or elements, so only the end
                    // marker is skipped and null is returned.
                    if (!elementType.IsArray)
                    {
                        int length = reader.ReadInt32();
                        // A supplied target array is filled in place instead of allocating a new
                        // one.
                        Array arrayObj = target == null ? Array.CreateInstance(elementType, length) : (Array)target;
                        if (!elementType.IsEnum)
                        {
                            // The chosen handler (the one passed in, or one looked up for
                            // Component element types) is reused for every element. Each recursive
                            // GetObject reads that element's own start, flag and end.
                            if (handler == null && elementType.IsSubclassOf(componentType)) handler = SerializationTypes.GetHandler(elementType);
                            for (int i = 0; i < length; i++)
                            {
                                arrayObj.SetValue(GetObject(elementType, handler), i);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < length; i++)
                            {
                                // Enum elements are stored as bare int32 values with no
                                // per-element block.
                                arrayObj.SetValue(reader.ReadInt32(), i);
                            }
                        }

                        IgnorePattern();
                        return arrayObj;
                    }
                    IgnorePattern();
                    return null;
                }
                else
                {
                    if (handler == null)
                    handler = SerializationTypes.GetHandler(type);
                    if (handler != null)
                    {
                        // The handler reads the body and must consume the end-object marker
                        // itself, because GetObject doesn't skip it on this path.
                        return handler.Deserialize(target, this);
                    }
                    
                    throw new Exception(type.Name + " do not implement a ISerializationHandler");
                }
            }
            // The flag was false (null), so only the end marker remains in this block.
            IgnorePattern();
            return null;
        }


        /// <summary>
        /// Skips one marker: its length byte plus three chars.
        /// </summary>
        public void IgnorePattern()
        {
            reader.BaseStream.Position += patternLength + 1;
        }

        #endregion
    }
}
