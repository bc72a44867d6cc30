/*
 * Saves and restores a PlayMakerFSM's active state and variables as ASCII JSON through
 * JsonUtility. The flags choose which of seven variable categories, and whether the active state,
 * go into VariabilesSaveData. SaveFsm fills one name/value array per enabled category, and LoadFsm
 * writes saved values back onto FSM variables of the same name. LoadFsm reads each category whose
 * flag is on at load time, so the flags have to match those used when saving.
 */
using System.Text;
using UnityEngine;

public class PlayMakerSaver : StaticSaverBase
{
	public bool saveState;
	public bool saveInt;
	public bool saveBool;
	public bool saveFloat;
	public bool saveString;
	public bool saveVector2;
	public bool saveVector3;
	public bool saveColor;
	/// <summary>
	/// Looked up in Awake on the same GameObject and used by SaveFsm and LoadFsm without a null
	/// check.
	/// </summary>
	PlayMakerFSM fsm;

	[System.Serializable]
	public class VariabilesSaveData
	{
		/// <summary>
		/// Categories whose flag is off at save time keep their defaults here: an empty state
		/// string and unset arrays.
		/// </summary>
		public string state = string.Empty;
		public IntData[] integers;
		public BoolData[] boleans;
		public FloatData[] floats;
		public StringData[] strings;
		public Vector3Data[] vector3s;
		public Vector2Data[] vector2s;
		public ColorData[] colors;

		[System.Serializable]
		public class IntData
		{
			public string name;
			public int value;
		}
		[System.Serializable]
		public class BoolData
		{
			public string name;
			public bool value;
		}
		[System.Serializable]
		public class FloatData
		{
			public string name;
			public float value;
		}
		[System.Serializable]
		public class StringData
		{
			public string name;
			public string value;
		}
		[System.Serializable]
		public class Vector3Data
		{
			public string name;
			public Vector3 value;
		}
		[System.Serializable]
		public class Vector2Data
		{
			public string name;
			public Vector2 value;
		}
		[System.Serializable]
		public class ColorData
		{
			public string name;
			public Color value;
		}
	}

	/// <summary>
	/// Builds a fresh snapshot on every call, so the data reflects the FSM at the moment GetData
	/// runs.
	/// </summary>
	public VariabilesSaveData SaveFsm()
	{
		VariabilesSaveData retValue = new VariabilesSaveData();

		if (saveState)
		{
			// The state name is read here, but on load it is reapplied only after all variables
			// have been written.
			retValue.state = fsm.ActiveStateName;
		}

		if (saveInt)
		{
			var arr = fsm.FsmVariables.IntVariables;
			int l = arr.Length;
			// Each saved array holds exactly one entry per FSM variable of that type, in the FSM's
			// order.
			retValue.integers = new VariabilesSaveData.IntData[l];
			for (int i = 0; i < l; i++)
			{
				retValue.integers[i]
				= new VariabilesSaveData.IntData
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}

		if (saveBool)
		{
			var arr = fsm.FsmVariables.BoolVariables;
			int l = arr.Length;
			retValue.boleans = new VariabilesSaveData.BoolData[l];
			for (int i = 0; i < l; i++)
			{
				retValue.boleans[i]
				= new VariabilesSaveData.BoolData
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}
		
		if (saveFloat)
		{
			var arr = fsm.FsmVariables.FloatVariables;
			int l = arr.Length;
			retValue.floats = new VariabilesSaveData.FloatData[l];
			for (int i = 0; i < l; i++)
			{
				retValue.floats[i]
				= new VariabilesSaveData.FloatData
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}
		
		if (saveString)
		{
			var arr = fsm.FsmVariables.StringVariables;
			int l = arr.Length;
			retValue.strings = new VariabilesSaveData.StringData[l];
			for (int i = 0; i < l; i++)
			{
				// Encoding.ASCII turns any non-ASCII character in a string value into '?' when
				// GetData encodes the JSON.
				retValue.strings[i]
				= new VariabilesSaveData.StringData
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}
		

		if (saveVector3)
		{
			var arr = fsm.FsmVariables.Vector3Variables;
			int l = arr.Length;
			retValue.vector3s = new VariabilesSaveData.Vector3Data[l];
			for (int i = 0; i < l; i++)
			{
				retValue.vector3s[i]
				= new VariabilesSaveData.Vector3Data
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}
		

		if (saveVector2)
		{
			var arr = fsm.FsmVariables.Vector2Variables;
			int l = arr.Length;
			retValue.vector2s = new VariabilesSaveData.Vector2Data[l];
			for (int i = 0; i < l; i++)
			{
				retValue.vector2s[i]
				= new VariabilesSaveData.Vector2Data
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}	

		if (saveColor)
		{
			var arr = fsm.FsmVariables.ColorVariables;
			int l = arr.Length;
			retValue.colors = new VariabilesSaveData.ColorData[l];
			for (int i = 0; i < l; i++)
			{
				retValue.colors[i]
				= new VariabilesSaveData.ColorData
				{
					name = arr[i].Name,
					value = arr[i].Value
				};
			}
		}

		return retValue;
	}
	public void LoadFsm(VariabilesSaveData saveData)
	{
		// Saved entries are matched by name: each one sets the first FSM variable with an equal
		// Name, and names with no match are skipped. For example, a saved int hp = 5 against FSM
		// ints hp and score sets hp to 5 and leaves score unchanged.
		if (saveInt)
		{
			var arrFsm = fsm.FsmVariables.IntVariables;
			int l1 = saveData.integers.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.integers[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.integers[i].value;
						break;
					}
				}
			}
		}

		// Each category costs saved count times FSM variable count name comparisons.
		if (saveBool)
		{
			var arrFsm = fsm.FsmVariables.BoolVariables;
			int l1 = saveData.boleans.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.boleans[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.boleans[i].value;
						break;
					}
				}
			}
		}

		if (saveFloat)
		{
			var arrFsm = fsm.FsmVariables.FloatVariables;
			int l1 = saveData.floats.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.floats[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.floats[i].value;
						break;
					}
				}
			}
		}
		
		if (saveString)
		{
			var arrFsm = fsm.FsmVariables.StringVariables;
			int l1 = saveData.strings.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.strings[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.strings[i].value;
						break;
					}
				}
			}
		}
		
		if (saveVector3)
		{
			var arrFsm = fsm.FsmVariables.Vector3Variables;
			int l1 = saveData.vector3s.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.vector3s[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.vector3s[i].value;
						break;
					}
				}
			}
		}

		if (saveVector2)
		{
			var arrFsm = fsm.FsmVariables.Vector2Variables;
			int l1 = saveData.vector2s.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.vector2s[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.vector2s[i].value;
						break;
					}
				}
			}
		}
		
		if (saveColor)
		{
			var arrFsm = fsm.FsmVariables.ColorVariables;
			int l1 = saveData.colors.Length;
			int l2 = arrFsm.Length;
			for (int i = 0; i < l1; i++)
			{
				for (int j = 0; j < l2; j++)
				{
					if(saveData.colors[i].name==arrFsm[j].Name)
					{
						arrFsm[j].Value = saveData.colors[i].value;
						break;
					}
				}
			}
		}
		

		// The state is set after every variable has been written, so it is entered with the
		// restored values already in place.
		if (saveState)
			fsm.SetState(saveData.state);
	}


    protected override void Awake()
    {
		base.Awake();
		// base.Awake registers this saver under its ID before the FSM is looked up.
		fsm=GetComponent<PlayMakerFSM>();
	}


	public override void SetData(byte[] data)
	{
		// FromJson builds a new data object, which LoadFsm then applies category by category.
		LoadFsm(JsonUtility.FromJson<VariabilesSaveData>(Encoding.ASCII.GetString(data)));
    }
    public override byte[] GetData()
    {
        return Encoding.ASCII.GetBytes( JsonUtility.ToJson( SaveFsm()));
    }
}
