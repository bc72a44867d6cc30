/*
 * A screen that shows and hides by toggling its GameObject; its Type values are what callers pass
 * to ShowScreen to pick a screen.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIScreen : MonoBehaviour
	{
		public enum Type
		{
			CrossPromo = 0,
			ParentalControl
		}

		public Type type = Type.CrossPromo;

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
				
		public void Show()
		{
			Active = true;
		}
				
		public void Hide()
		{
			Active = false;
		}
	}
}
