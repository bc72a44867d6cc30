/*
 * A base popup that shows and hides by toggling its GameObject; type records which kind of popup
 * it is.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIPopup : MonoBehaviour
	{
		public enum Type
		{
			Banner = 0,
			Notification,
			Board,
			Message
		}

		public Type type = Type.Banner;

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


		/// <summary>
		/// Not virtual, so subclasses hide it with new.
		/// </summary>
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
