/*
 * Base for components whose state is saved as bytes. Awake registers the component with
 * DHSharing's static saves under ID, and OnDestroy removes it, so overriding subclasses must call
 * the base methods.
 */
using UnityEngine;

public abstract class StaticSaverBase : MonoBehaviour, Dollhouse.Core.DHSharing.StaticSaves.StaticSaveTarget
{
	[HideInInspector]
	public int ID;
	public abstract byte[] GetData();
    public abstract void SetData(byte[] data);

    protected virtual void Awake()
    {
		Dollhouse.Core.DHSharing.Instance.staticSaves.AddListener(ID, this);
	}
    protected virtual void OnDestroy()
    {
		Dollhouse.Core.DHSharing.Instance.staticSaves.RemoveListener(ID);
	}
}
