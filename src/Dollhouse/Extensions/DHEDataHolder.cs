/*
 * Holds one value of each of several types, plus bool and GameObject arrays, as inspector data,
 * and has no behaviour of its own.
 */
using UnityEngine;

using Dollhouse.Core;
using Dollhouse.Universal.UI;

namespace Dollhouse.Extensions 
{
	public class DHEDataHolder : MonoBehaviour 
	{        
		public bool bools;
		public bool[] boolsArray;
		public int ints;
		public float floats;
		public string strings;
		public Color colors;
		public GameObject[] gameObjectsArray;
	}
}
