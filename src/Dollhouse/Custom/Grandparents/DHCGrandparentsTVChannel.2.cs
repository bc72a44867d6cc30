/*
 * Plays TV start-up and buzzing sounds in Awake, and switches the buzz while a Player-tagged
 * collider is inside this trigger. Entering restarts the buzzing clip and makes the buzz sprite
 * fully transparent; exiting stops it and restores full opacity. The player field holds the
 * current buzzing AudioPlayer, and isPlayingLoop records whether entering started one.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsTVChannel : MonoBehaviour, IDHClickableObject  {
		public bool hasBeenClicked;
		public bool isSearching = false;
		public new bool enabled = true;
		public AudioClip tvOn;
		public AudioClip tvOff;
		public AudioClip buzzingSound;
		public AudioClip[] sounds;
		public float maximumAngle;
		public Transform rotateThisAntena;
		public DHCGrandparentsBuzzingEffect buzz;
		private bool isPlayingLoop = false;
		private Dollhouse.Events.AudioPlayer player;

		void Awake() {
			sound.Play(tvOn);
			player = sound.Play(buzzingSound);

			// If either this class's enabled field or the sound system's enabled flag is false,
			// the buzz is stopped at once.
			if(!enabled || !sound.enabled)
				player.Stop(1);

		}

		void OnDisable() {
				player.Stop(1);
		}

		void OnEnable() {
				// Unity runs OnEnable right after Awake on activation, so the buzz started in
				// Awake is stopped here as well.
				player.Stop(1);
		}

		void OnTriggerEnter(Collider other) {
			// isSearching blocks handling of both enter and exit, and nothing in this class sets
			// it.
			if(other.gameObject.CompareTag("Player") && isSearching == false) {
				// Any earlier buzz is stopped first, so two loops never overlap.
				if(isPlayingLoop)
					player.Stop(1);

				player = sound.Play(buzzingSound);
				// Alpha 0 hides the buzz sprite while the player is inside; exiting sets it back
				// to 255.
				buzz.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 0);
				isPlayingLoop = true;
			}
		} 

		void OnTriggerExit(Collider other) { 
			if(other.gameObject.CompareTag("Player") && isSearching == false && isPlayingLoop == true) {
				player.Stop(1);
				buzz.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
				isPlayingLoop = false;
			}
		}
	}
}
