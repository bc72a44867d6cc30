/*
 * Saves and restores which objects carrying a DHIdentifier, on this object or below it, are
 * active, keyed by identifier ID and stored as ASCII JSON of this component's childrens array.
 */
using System.Text;
using Dollhouse.Core;
using UnityEngine;

[System.Serializable]
public class ChildrensActiveSaver : StaticSaverBase
{
    [HideInInspector]
    public ChildrensData[] childrens;
    public override void SetData(byte[] data)
    {
        // FromJsonOverwrite replaces childrens on this instance, and then each saved entry is
        // applied to the first current identifier with the same ID; saved IDs with no match and
        // identifiers missing from the save are left alone.
        JsonUtility.FromJsonOverwrite(Encoding.ASCII.GetString(data),this);
        var currIDS = gameObject.GetComponentsInChildren<DHIdentifier>(true);

        int l1=childrens.Length;
        int l2 = currIDS.Length;
        for (int i = 0; i < l1; i++)
        {
            for (int j = 0; j < l2; j++)
            {
                    if(childrens[i].ID==currIDS[j].ID)
                    {
                        GameObject target = currIDS[j].gameObject;
                        if (target.activeSelf != childrens[i].activeSelf)
                            target.SetActive(childrens[i].activeSelf);
                        break;
                    }

            }
        }
    }



    public override byte[] GetData()
    {
        // Passing true includes inactive objects, which matters because the state to record may be
        // inactive; the array is rebuilt on every call, so removed identifiers drop out of the
        // save.
        DHIdentifier[] currIDS = gameObject.GetComponentsInChildren<DHIdentifier>(true);
        int l = currIDS.Length;
         childrens = new ChildrensData[l];
        for (int i = 0; i < l; i++)
        {
            childrens[i] = new ChildrensData
            {
                ID = currIDS[i].ID,
                activeSelf = currIDS[i].gameObject.activeSelf
            };
        }
        return Encoding.ASCII.GetBytes(JsonUtility.ToJson(this));
    }

	[System.Serializable]
	public struct ChildrensData
	{
		public int ID;
		public bool activeSelf;
	}

}
