/*
 * Turns the pages of a spellbook: the entries in sets are pages, one active at a time, and the
 * left and right buttons step back or forward with wrap-around. Each turn plays a sound, flashes
 * the two overlay sprites in a timed sequence, disables both button colliders until the flash is
 * over, stops every child particle system and puts the dragon head back to its sleeping sprite.
 * Before the sharing service saves, HandleBeforeSave puts the book back at rest and cancels every
 * pending timer, so the saved state has no overlay showing and no buttons locked.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
	public class DHCCinemaSpellController : DHMonoBehaviour
	{

		public GameObject[] sets;
		public DHClickableObject leftButton;
		public DHClickableObject rightButton;
		public SpriteRenderer image1;
		public SpriteRenderer image2;
		public AudioClip changePage;
		public bool shareBugFixer;
		public DHCCinemaDragonFireSpellbook dragonFire;

		private void Start ()
		{
            // On the first Start the flag is false, so sets[0] is hidden once and the flag is set;
            // an instance whose serialized flag is already true skips this and keeps its pages as
            // they are.
            if(!shareBugFixer)
            {
                shareBugFixer =true;
                sets[0].SetActive(false);
            }
			leftButton.OnPointerDown += HandleLeftButton;
			rightButton.OnPointerDown += HandleRightButton;
			DHSharing.Instance.onBeforeSave += HandleBeforeSave;
		}
			
		private void HandleBeforeSave ()
		{
			leftButton.GetComponent<BoxCollider2D> ().enabled = true;
			rightButton.GetComponent<BoxCollider2D> ().enabled = true;
			image1.enabled = false;
			image2.enabled = false;

			CancelInvoke ();
		}

		/// <summary>
		/// Returns the index of the first active page, or -1 when none is active; page turning
		/// assumes exactly one page is active.
		/// </summary>
		private int currentEnabled ()
		{
			for (int i = 0; i < sets.Length; i++) {
				if (sets [i].activeSelf) {
					return i;
				}
			}
			return -1;
		}

		private void HandleLeftButton (object sender, Vector2 position)
		{
			DHSoundManager.Instance.Play (changePage);
			int index = currentEnabled ();
			leftButton.GetComponent<BoxCollider2D> ().enabled = false;
			rightButton.GetComponent<BoxCollider2D> ().enabled = false;
			if (index != -1) {
				// Wraps backwards: with 4 sets, index 0 becomes 3.
				int newIndex = index - 1;
				if (newIndex == -1) {
					newIndex = sets.Length - 1;
				}
			
				// Left-turn flash: image2 shows at 0 s, image1 at 0.1 s, image2 hides at 0.1 s and
				// image1 at 0.2 s. The buttons re-enable at 0.7 s, well after the flash, so a
				// quick second tap cannot start another turn mid-animation.
				StartImage2 ();
				Invoke ("StartImage1", 0.1f);
				Invoke ("StopImage1", 0.2f);
				Invoke ("StopImage2", 0.1f);
				Invoke ("BoxCollidersActivating", 0.7f);


				sets [index].SetActive (false);
				sets [newIndex].SetActive (true);
			}
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
				ps.Stop ();
			}
			dragonFire.dragonsHead.sprite = dragonFire.sleepingHead;
		}

		private void HandleRightButton (object sender, Vector2 position)
		{
			DHSoundManager.Instance.Play (changePage);
			int index = currentEnabled ();
			leftButton.GetComponent<BoxCollider2D> ().enabled = false;
			rightButton.GetComponent<BoxCollider2D> ().enabled = false;
			if (index != -1) {
				// Adding sets.Length keeps the value non-negative before the modulo; with 4 sets,
				// index 3 gives (3 + 1 + 4) % 4 = 0.
				int newIndex = (index + 1 + sets.Length) % sets.Length;
				// Mirror of the left turn: image1 leads and image2 lingers, ending at 0.2 s.
				StartImage1 ();
				Invoke ("StartImage2", 0.1f);
				Invoke ("StopImage1", 0.1f);
				Invoke ("StopImage2", 0.2f);
				Invoke ("BoxCollidersActivating", 0.7f);


				sets [index].SetActive (false);
				sets [newIndex].SetActive (true);
			}
			// Stopping the effects and resetting the dragon head on every turn means a spell
			// started on one page never carries over to the next.
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
				ps.Stop ();
			}
			dragonFire.dragonsHead.sprite = dragonFire.sleepingHead;
		}

		private void StartImage1 ()
		{
			image1.enabled = true;
		}

		private void StartImage2 ()
		{
			image2.enabled = true;
		}

		private void StopImage1 ()
		{
			image1.enabled = false;
		}

		private void StopImage2 ()
		{
			image2.enabled = false;
		}

		private void BoxCollidersActivating ()
		{
			leftButton.GetComponent<BoxCollider2D> ().enabled = true;
			rightButton.GetComponent<BoxCollider2D> ().enabled = true;
		}

		/// <summary>
		/// Unsubscribes from both buttons and the sharing singleton so they do not call back into a
		/// destroyed component.
		/// </summary>
		private void OnDestroy ()
		{
			leftButton.OnPointerDown -= HandleLeftButton;
			rightButton.OnPointerDown -= HandleRightButton;
			DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
		}
	}
}
