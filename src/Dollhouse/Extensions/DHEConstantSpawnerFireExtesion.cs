/*
 * Prepares each object that the linked DHConstantSpawner spawns. If needsFire is set, the fire
 * object is moved under the spawned draggable's DHSprites child. All box colliders of the
 * draggable are re-enabled, and the first DHSocket under this object, if any, is emptied.
 */
namespace Dollhouse.Extensions 
{
	using UnityEngine;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;

	public class DHEConstantSpawnerFireExtesion : DHMonoBehaviour 
	{
		public DHConstantSpawner constSpawner;

		public bool needsFire = false;
		public RGameObject fire; 



		void Start () 
		{
		constSpawner.OnDraggableSpawned+=HandleDraggable;


		}

		void HandleDraggable (object sender, DHDraggableObject dho)
		{
			if (needsFire) 
			{
				if (fire != null) 
				{
					

					// Only one fire object exists, so each spawn moves that same fire onto the
					// newest draggable.
					fire.Target.transform.SetParent(dho.GetComponentInChildren<DHSprites>());
					// Places the fire at the sprite's origin, offset -9 on z.
					fire.Target.transform.localPosition = new Vector3(0,0,-9f);
				}
			}
			foreach (var col in dho.GetComponentsInChildren<BoxCollider2D>())
			{
					col.enabled = true;
				
			}

			if (GetComponentInChildren<DHSocket>() != null)
			{
				GetComponentInChildren<DHSocket> ().DiscardAll ();
		
			}

		}

	
	}
}
