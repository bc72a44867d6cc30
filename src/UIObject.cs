/*
 * Base for UI elements: shows, hides and reports its GameObject's own active state, and exposes
 * the Image on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObject : MonoBehaviour
{
	public bool Active 
	{ 
		get 
		{ 
			return this.gameObject.activeSelf;
		} 
		set 
		{ 
			this.gameObject.SetActive(value);
		} 
	}

	public string uniqueID;

	public UnityEngine.UI.Image ObjectImage
	{
		get
		{
			return GetComponent<UnityEngine.UI.Image>();
		}

		set
		{
			// Copies only the sprite of the given Image; its color and other settings are ignored.
			GetComponent<UnityEngine.UI.Image>().sprite = value.sprite;
		}

	}

	public void Show()
	{
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
