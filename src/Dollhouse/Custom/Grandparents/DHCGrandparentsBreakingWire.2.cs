/*
 * Sets up a wire from the scene's room energy level at Start. At exactly 16 the wire starts intact
 * and lit. At any other level a ghost howl loops and Break is scheduled after a random whole
 * number of seconds. Break switches the indicator and wire sprites off, plays a zap and hands this
 * wire to the ghost's DHCGrandparentsGhostClicked.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsBreakingWire : MonoBehaviour  {
		[Header("Obj")]
		public Transform ghost;
		public Transform indicator;
		public Transform wire;

		[Header("Sprite")]
		public Sprite indicatorOn;
		public Sprite indicatorOff;
		public Sprite wireOn;
		public Sprite wireOff;

		[Header("States")]
		public bool isBroken;

		[Header("Sounds")]
		public AudioClip powerBlockConnections;
		public AudioClip electroZapSound;
		public AudioClip ghostHowl;

		[Header("Timing")]
		public float minTimeBreak;
		public float maxTimeBreak;

		[Header("Properties")]
		public new bool enabled = true;

		void Start() {
			// Assumes the current scene state is a GrandparentsSceneState.
			GrandparentsSceneState sceneState = DHSceneManager.sceneState as GrandparentsSceneState;
			if(sceneState.roomEnergyLevel != 16) {
				sound.Loop(ghostHowl);
				
				// The float bounds are truncated, and the int Random.Range excludes its upper
				// bound; 2.9 and 5.5 give 2, 3 or 4 seconds.
				int randomTimeBreak = Random.Range(((int)minTimeBreak), ((int)maxTimeBreak));
				Invoke("Break", randomTimeBreak);

				// Levels of 20 or below break at once, in addition to the scheduled call.
				if(sceneState.roomEnergyLevel <= 20)
					Break();

				// At 28 or above only the hiding enabled field is cleared; the scheduled Break is
				// not cancelled.
				if(sceneState.roomEnergyLevel >= 28)
					this.enabled = false;
			}

			else {
				// The ghost moves to its parent's origin and both sprites show the on state.
				ghost.localPosition = Vector3.zero;
				indicator.GetComponent<SpriteRenderer>().sprite = indicatorOn;
				wire.GetComponent<SpriteRenderer>().sprite = wireOn;
				isBroken = false;
				this.enabled = false;
			}

		}

		void Break() {
			sound.Stop(ghostHowl);

			indicator.GetComponent<SpriteRenderer>().sprite = indicatorOff;
			wire.GetComponent<SpriteRenderer>().sprite = wireOff;

			sound.PlayMulti(electroZapSound);

			// The ghost must carry DHCGrandparentsGhostClicked, which receives a reference to this
			// wire.
			ghost.GetComponent<DHCGrandparentsGhostClicked>().wire = this;

			isBroken = true;

			this.enabled = false;
		}
	}
}
