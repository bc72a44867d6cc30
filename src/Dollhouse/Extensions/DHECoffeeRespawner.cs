/*
 * Keeps a DHEFoodItem refilling after it has been used up. Each state change of the item is
 * counted. When the count reaches foodSprites.Count - 2, the count resets and Refill is scheduled
 * 90 seconds later. Before a save through DHSharing, any pending refill is cancelled and the item
 * is refilled at once.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;
	using Dollhouse;

	public class DHECoffeeRespawner : DHMonoBehaviour
	{
		DHEFoodItem fooditem;
		public int timesChanged;

		// Use this for initialization
		void Start ()
		{
			fooditem = GetComponent<DHEFoodItem> ();
			fooditem.OnStateChanged+=HandleStateChanged;
			DHSharing.Instance.onBeforeSave+=HandleBeforeSave;


		}

		void HandleStateChanged (float percent)
		{
			Debug.Log (fooditem.foodSprites.Count);
			// For example, with 4 sprites the threshold is 2. The first two changes raise the
			// count to 2, so the third change resets it and schedules the refill.
			if(timesChanged==fooditem.foodSprites.Count-2)
			{
				timesChanged=0;
				Invoke("Refill",90f);
			}

			else
			{
				timesChanged++;
			}
		}

		void Refill()
		{
			// Sets the item back to the last index of foodSprites.
			fooditem.currentState=fooditem.foodSprites.Count-1;
			fooditem.foodSprite=fooditem.foodSprites[fooditem.currentState];
			 SetSprite();
		}

		void HandleBeforeSave ()
		{
			CancelInvoke();
			timesChanged=0;
			Refill();


		}

		void OnDestroy()
		{
			// This matches the subscription made in Start, so the shared instance keeps no handler
			// for this component after it is destroyed.
			DHSharing.Instance.onBeforeSave-=HandleBeforeSave;
		}

		void SetSprite ()
		{
			{
				GetComponentInChildren<SpriteRenderer> ().sprite = fooditem.foodSprites [0];
			}
		}
	}
}
