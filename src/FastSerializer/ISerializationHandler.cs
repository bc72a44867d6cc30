/*
 * Base for per-type serialization handlers. Each handler keeps the type it handles and an ID from
 * SerializationTypes.HashType, and subclasses implement Serialize and Deserialize against the
 * shared writer and reader. IgnoreField lets a reader skip data by scanning for three-character
 * markers.
 */
using System;
namespace FastSerializer
{

	public abstract class ISerializationHandler
	{
		protected uint typeID;
		protected Type type;
		public abstract void Serialize(object obj, SerializationWriter writer);
		public abstract object Deserialize(object obj, SerializationReader reader);

		public ISerializationHandler(Type type)
		{
			typeID = SerializationTypes.HashType(type);
			this.type = type;
		}

        public const string endValue = "~_+";
        public const string startObject = "@_-";
        public const string endObject = "#_*";
		public const int patternLength = 3;
        /// <summary>
        /// Skips ahead to the end-object marker that closes the enclosing object: after a nested
        /// start and end, objectsStarted and objectsEnded are both 1, so the next end marker
        /// returns.
        /// </summary>
        public void IgnoreField(SerializationReader reader)
        {
            int objectsStarted = 0;
            int objectsEnded = 0;

            int b =reader.reader.ReadByte();
            while (true)
            {
                // A byte of value 3 is followed by a marker to check; any other byte causes three
                // more bytes to be read, and the last of them is tested next.
                if (b == 3)
                {
                    string str = new string(reader.reader.ReadChars(patternLength));
                    switch (str)
                    {
                        case endValue:
                            break;

                        case startObject:
                            objectsStarted++;
                            break;

                        case endObject:
                            if (objectsStarted == objectsEnded)
                                return;
                            objectsEnded++;
                            break;

                        default:
                            b = reader.reader.ReadByte();
                            break;
                    }
                }
                else
                    b = reader.reader.ReadBytes(patternLength)[2];
            }
        }

        public Type GetSerializedType()
        {
            return type;
        }

        public uint GetSerializedTypeID()
        {
            return typeID;
        }

    }



}
