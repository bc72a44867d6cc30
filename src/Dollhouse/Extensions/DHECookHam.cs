/*
 * Connects a fire socket and a ham socket. A fire dropped on firePlace is moved into it. Ham
 * already waiting, or ham placed later while the fire still has health, is cooked after 1.5 s. A
 * fire drop also schedules KillFire 15 s later, which sets fireHealth to 0 and stops the
 * particles. Removing the ham stops all coroutines, which cancels pending cooking.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using System.Collections;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;

	public class DHECookHam : DHMonoBehaviour 
	{
		public DHSocket firePlace;
		public DHSocket hamPlace;
		public DHDraggableObject globalDHO;

		DHEFire fire;

		// Use this for initialization
		void Start () 
		{
			firePlace.OnReceivedObject+=FirePlaceReiceve;
			hamPlace.OnReceivedObject+=HamPlaceReiceve;
			hamPlace.OnRemovedObject+=HamPlaceRemoved;

			if (GetComponentInChildren<DHEFire>() != null)
			{
				GetComponentInChildren<DHEFire>().FireUp();
			
				// Puts the fire's particles on the interactive layer at the fire socket's sorting
				// order, so they draw with the socket.
				GetComponentInChildren<ParticleSystem>().GetComponent<Renderer>().sortingLayerName="S_INTERACTIVE";   // Needed because fire could be moved 
				GetComponentInChildren<ParticleSystem>().GetComponent<Renderer>().sortingOrder=firePlace.SortingOrder;   
			}
				
		}

		void FirePlaceReiceve (object sender, DHDraggableObject dho)
		{
			if (firePlace.GetComponentInChildren<DHEFire> () != null)  // if fire place has fire in it 
			{
				Debug.Log ("socket");
				if (dho.GetComponent<DHEMuseumMakeFire> () != null)
				{
					dho.GetComponent<DHEMuseumMakeFire> ().hasBeenDestroyed = true;
				}
				fire = GetComponentInChildren<DHEFire> (); 
				fire.transform.SetParent (firePlace.transform);
				// A dropped item is destroyed and its colliders are turned off unless it carries
				// DHEChoppingWood.
				if (dho.GetComponent<DHEChoppingWood> () == null) 
				{
					dho.DestroyMe ();

					// Passing true also reaches the colliders of inactive children.
					foreach (var col in dho.GetComponentsInChildren<BoxCollider2D>(true))
					{
						col.enabled = false;

					}
				}

					
				fire.transform.localPosition = Vector3.zero;
				fire.GetComponentInChildren<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "S_INTERACTIVE";   // Needed because fire could be moved 
				fire.GetComponentInChildren<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = firePlace.SortingOrder;   
				// Ham that is already in its socket starts cooking as soon as the fire arrives.
				if (hamPlace.NumOfChilds > 0) 
				{
					StartCoroutine (CookHam (hamPlace.GetComponentInChildren<DHDraggableObject> ()));
				}

				// Every fire drop schedules its own KillFire, so several drops give several
				// shutdowns, each 15 s after its own drop.
				Invoke ("KillFire", 15);


			}
		}

		void HamPlaceReiceve (object sender, DHDraggableObject dho)
		{
			if (GetComponentInChildren<DHEFire> () != null) 
			{
				// Cooking starts only while the fire has health left, so once KillFire has run,
				// new ham is not cooked.
				if (GetComponentInChildren<DHEFire> ().fireHealth > 0) 
				{
					StartCoroutine (CookHam (dho));
				}
			}
		}

		void HamPlaceRemoved (object sender, DHDraggableObject dho)
		{
			StopAllCoroutines ();
		}

		IEnumerator CookHam (DHDraggableObject ham)
		{
			if (ham != null) 
			{
				yield return new WaitForSeconds (1.5f);
				DHEFoodItem fi = ham.GetComponent<DHEFoodItem> ();
				// isCooked keeps CookFood from running twice. A ham without DHEFoodItem is left
				// unchanged.
				if (fi && !fi.isCooked) 
				{
					fi.CookFood ();
				}
			}
		}



		void KillFire ()
		{
			DHEFire fire = GetComponentInChildren<DHEFire>();
			if (fire != null)
			{
				fire.fireHealth = 0f;
			}

			ParticleSystem firePart = GetComponentInChildren<ParticleSystem> ();
			if (firePart != null)
			{
				firePart.Stop ();

			}
		}

	}
}
