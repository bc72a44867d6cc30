/*
 * After a click, flickers a sprite between two stages, choosing stage1 with odds of 8 in 10 and
 * rescheduling itself every 0.1 to 0.3 seconds.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsBuzzingEffect : MonoBehaviour, IDHClickableObject {
		public new bool enabled = true;
		public Sprite stage1;
		public Sprite stage2;

		public void DHC_OnClick() {
			// Cancelling first stops repeated clicks from stacking several Randomly loops.
			CancelInvoke("Randomly");
			Randomly();
		}

		void Randomly() {
			int i = Random.Range(0, 10);
			if(i < 8) 
				GetComponent<SpriteRenderer>().sprite = stage1;
			else 
				GetComponent<SpriteRenderer>().sprite = stage2;

			Invoke("Randomly", Random.Range(.1f, .3f));
		}

	}
}
