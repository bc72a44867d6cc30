/*
 * Static helpers for the game's data. They convert objects to and from XML strings with
 * DataContractSerializer, turn integer lists into pipe-separated text and back, and give typed get
 * and set access to the dictionaries of a Save slot. Set routes a value to the dictionary that
 * matches its runtime type, and each getter returns the given default when the key is absent.
 */
namespace Zalmera
{
    #region Using
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using UnityEngine;
    #endregion

    public class Utils
    {
        public static string Serialize(object obj)
        {
            // The reader wraps the same stream, so rewinding to 0 after writing lets it read back
            // everything the serializer wrote, as text.
            using (MemoryStream memoryStream = new MemoryStream())
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                // Uses obj's runtime type, so Deserialize must be given that same type to read the
                // text back.
                DataContractSerializer serializer = new DataContractSerializer(obj.GetType());
                serializer.WriteObject(memoryStream, obj);
                memoryStream.Position = 0;
                return reader.ReadToEnd();
            }
        }

        public static T Deserialize<T>(string xmlString)
        {
            // Blank or whitespace-only input returns default(T) without parsing. A null string
            // throws on Trim.
            if (xmlString.Trim().Length == 0)
            {
                return default(T);
            }

            using (Stream stream = new MemoryStream())
            {
                // The text is written as UTF-8 bytes, and the stream is rewound to 0 so the
                // serializer reads from the start.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(xmlString);
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                DataContractSerializer deserializer = new DataContractSerializer(typeof(T));
                return (T)deserializer.ReadObject(stream);
            }
        }

        public static string ConvertIntListToString(List<int> list)
        {
            string s = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                // Every value is followed by a separator, so [3, 7] becomes "3|7|" and an empty
                // list gives an empty string.
                s += list[i] + "|";
            }
            return s;
        }

        public static List<int> ConvertStringToIntList(string str)
        {
            List<int> list = new List<int>();
            string[] splitResult = str.Split(char.Parse("|"));
            // Stops before the last piece, which is the empty text after the trailing separator:
            // "3|7|" splits into "3", "7", "" and yields [3, 7]. Text without that trailing
            // separator loses its last number, and an empty string gives an empty list.
            for (int i = 0; i < splitResult.Length - 1; i++)
            {
                list.Add(int.Parse(splitResult[i]));
            }
            return list;
        }

        #region Get-Set Saves

        /// <summary>
        /// An existing key is overwritten and a new key is added. A value that is not a string,
        /// int, float or bool, or a null value, matches none of the checks and is not stored.
        /// </summary>
        public static void Set(Save slot, string key, object val)
        {
            if (val is string)
            {
                if (!slot.stringDictionary.ContainsKey(key))
                {
                    slot.stringDictionary.Add(key, (string)val);
                }
                else
                {
                    slot.stringDictionary[key] = (string)val;
                }
            }

            if (val is int)
            {
                if (!slot.intDictionary.ContainsKey(key))
                {
                    slot.intDictionary.Add(key, (int)val);
                }
                else
                {
                    slot.intDictionary[key] = (int)val;
                }
            }

            if (val is float)
            {
                if (!slot.floatDictionary.ContainsKey(key))
                {
                    slot.floatDictionary.Add(key, (float)val);
                }
                else
                {
                    slot.floatDictionary[key] = (float)val;
                }
            }

            if (val is bool)
            {
                if (!slot.boolDictionary.ContainsKey(key))
                {
                    slot.boolDictionary.Add(key, (bool)val);
                }
                else
                {
                    slot.boolDictionary[key] = (bool)val;
                }
            }
        }

        public static bool GetBool(Save slot, string key, bool defaultVal)
        {
            if (slot.boolDictionary.ContainsKey(key))
            {
                return slot.boolDictionary[key.ToString()];
            }
            return defaultVal;
        }

        public static int GetInt(Save slot, string key, int defaultVal)
        {
            if (slot.intDictionary.ContainsKey(key))
            {
                return slot.intDictionary[key.ToString()];
            }
            return defaultVal;
        }
        
        public static float GetFloat(Save slot, string key, float defaultVal)
        {
            if (slot.floatDictionary.ContainsKey(key))
            {
                return slot.floatDictionary[key.ToString()];
            }
            return defaultVal;
        }

        public static string GetString(Save slot, string key, string defaultVal)
        {
            if (slot.stringDictionary.ContainsKey(key))
            {
                return slot.stringDictionary[key.ToString()];
            }
            return defaultVal;
        }

        #endregion
    }
}
