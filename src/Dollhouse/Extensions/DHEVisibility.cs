/*
 * Each frame after the game starts, checks whether the object's span of x plus or minus width/2
 * overlaps the DHCameraBounds rectangle, and reports changes through onVisibility. Entering the
 * view reports true at once and cancels any pending exit. Leaving reports false only after 1.2
 * seconds. onDestroy fires when the object is destroyed.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEVisibility : DHMonoBehaviour 
	{
		public System.Action<bool> onVisibility;
		public System.Action onDestroy;

		[System.NonSerialized]
		public bool isVisible;
		[System.NonSerialized]
		public float width = 1f;
	
		void BecameInvisible()
		{
			if(onVisibility != null)
				onVisibility(false);
		}

		void ObjBecameVisible()
		{
			CancelInvoke("BecameInvisible");
			if(onVisibility != null)
				onVisibility(true);
		}

		public void ObjBecameInvisible()
		{
			if (this.gameObject.activeInHierarchy)
				Invoke("BecameInvisible", 1.2f);
		}

		void OnDestroy()
		{
			if(onDestroy != null)
				onDestroy();
		}

		public bool IsVisible()
		{
			Rectangle r = MonoSingleton<DHCameraBounds>.Instance.Rect;
			Vector2 temp = r.Left;

			//Preguntar si tiene espacio horizontal
			if(temp.x < transform.position.x + width/2)
			{
				if(r.Right.x > transform.position.x - width/2)
				{
					return true;
				}
			}

			return false;
		}

		void Update()
		{
			if(!MonoSingleton<DHGameManager>.Instance.GameStarted) 
				return;

			Rectangle r = MonoSingleton<DHCameraBounds>.Instance.Rect;
			Vector2 temp = r.Left;

			//Preguntar si tiene espacio horizontal
			if(temp.x < transform.position.x + width/2)
			{
				if(r.Right.x > transform.position.x - width/2)
				{
					if(!isVisible)
						ObjBecameVisible();

					isVisible = true;
					return;
				}
			}

			if(isVisible)
				ObjBecameInvisible();

			isVisible = false;
		}
	}
}
