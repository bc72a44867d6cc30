/*
 * Saves and restores the transform's local position, scale and rotation as ASCII JSON, so the
 * values are applied relative to whatever parent the transform has when SetData runs.
 */
using UnityEngine;
using System.Text;
public class TransformSaver : StaticSaverBase
{
	public override void SetData(byte[] data)
	{
		// All three values are overwritten from the parsed data, and none is kept from the current
		// transform.
		var dat=JsonUtility.FromJson<TransformData>(Encoding.ASCII.GetString(data));
        transform.localPosition=dat.localPosition;
        transform.localScale=dat.localScale;
        transform.localRotation=dat.localRotation;
    }
    public override byte[] GetData()
    {
		return Encoding.ASCII.GetBytes( JsonUtility.ToJson(new TransformData(transform.localPosition,transform.localScale,transform.localRotation)));
	}


	[System.Serializable]
	public struct TransformData
	{
		public Vector3 localPosition;
		public Vector3 localScale;
		public Quaternion localRotation;

		public TransformData(Vector3 localPosition, Vector3 localScale, Quaternion localRotation)
		{
			this.localPosition = localPosition;
			this.localScale = localScale;
			this.localRotation = localRotation;
		}
	}

}
