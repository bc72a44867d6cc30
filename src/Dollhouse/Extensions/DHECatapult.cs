/*
 * Plays a catapult's frame animation when it is clicked and launches the rock held in its socket.
 * A coroutine steps through the animation objects, moving the rock socket to the position that
 * goes with each frame. At the throwing frame it releases the rock with a random impulse, and
 * afterwards it returns to frame 0.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHECatapult : DHInteractive 
	{
		public int throwingState;
		public float frameSpeed = 0.1f;
		public GameObject[] animations;
		/// <summary>
		/// Indexed in step with animations, so it needs at least as many entries.
		/// </summary>
		public Transform[] socketPos;
		public DHSocket rockPos;
		public bool isPlaying;
		public AudioClip catapultSound;

		GameObject rock;

		protected override void OnPointerUp(object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			if (!isPlaying) {
				DHSoundManager.Instance.Play (catapultSound, 1f, 0f, false, true, transform);
				StartCoroutine(MakeAnimations());
			}
		}
			
		void SetAllGameObjectsFalse()
		{
			foreach (GameObject g in animations) {
				g.SetActive(false);
			}
		}

		IEnumerator MakeAnimations()
		{
			int curr = 0;
			isPlaying = true;
			// The collider is off while the animation runs, so clicks cannot start it again
			// midway.
			GetComponent<BoxCollider2D>().enabled = false;
			// Example: with 4 frames and throwingState 2, frames 1, 2 and 3 each show for
			// frameSpeed, and the throw happens on frame 2. A throwingState of 0 never fires
			// because curr is already at least 1.
			while (curr+1 < animations.Length) {
				animations[curr].SetActive(false);
				curr++;
				animations[curr].SetActive(true);
				rockPos.transform.position = socketPos[curr].position;
				if(curr == throwingState) {
					if(rockPos.NumOfChilds > 0) {
						if(rockPos.GetComponentInChildren<DHDraggableObject>() != null) {
							DHDraggableObject draggable = rockPos.GetComponentInChildren<DHDraggableObject>();
							if (draggable != null) {
								rockPos.Discard(draggable);
								rock = (GameObject)draggable;
								draggable.BeginDrop();
								// Integer Random.Range excludes its max, so the impulse is 20 to
								// 39 on x and 10 to 19 on y.
								rock.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(20, 40), Random.Range(10, 20)), ForceMode2D.Impulse);
							}
						}
					} 
				}	

				yield return new WaitForSeconds(frameSpeed);
			}
			animations[curr].SetActive(false);
			curr = 0;
			animations[curr].SetActive(true);
			rockPos.transform.position = socketPos[curr].position;
			GetComponent<BoxCollider2D>().enabled = true;
			isPlaying = false;
		}

		void Start()
		{
			SetAllGameObjectsFalse();
			animations[0].SetActive(true);
			rockPos.transform.position = socketPos[0].position;
			GetComponent<BoxCollider2D>().enabled = true;
			isPlaying = false;
		}
	}
}
