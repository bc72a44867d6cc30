/*
 * A serializable container of four string-keyed dictionaries, one per value type, which Utils
 * reads and writes; each new Save starts with one placeholder entry per dictionary.
 */
using System;
using System.Collections.Generic;

namespace Zalmera
{
	[System.Serializable]
	public sealed class Save
	{
		public Dictionary<string, int> intDictionary = new Dictionary<string, int>();
		public Dictionary<string, float> floatDictionary = new Dictionary<string, float>();
		public Dictionary<string, string> stringDictionary = new Dictionary<string, string>();
		public Dictionary<string, bool> boolDictionary = new Dictionary<string, bool>();

		public Save()
		{
			intDictionary.Add("intKey", 0);
			floatDictionary.Add("floatKey", 0.0f);
			stringDictionary.Add("stringKey", "empty");
			boolDictionary.Add("boolKey", false);
		}
	}
}
