/*
 * A spinner that rotates about Z at 100 degrees per second while active; Hide stops the animation
 * coroutine and resets the rotation before deactivating.
 */
using UnityEngine;
using System.Collections;

namespace Zalmera
{
	public class UILoading : MonoBehaviour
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
		
		public void Show()
		{
			this.gameObject.SetActive(true);
			StartCoroutine(Animate());
		}
		
		public void Hide()
		{
			StopAllCoroutines();
			this.transform.eulerAngles = Vector3.zero;
			this.gameObject.SetActive(false);
		}

		private IEnumerator Animate()
		{
			while (Active)
			{
				transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + Vector3.forward * 100.0f * Time.deltaTime);

				yield return null;
			}

		}

	}
}
