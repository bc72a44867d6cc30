/*
 * Runs a washing machine that a press toggles on or off. Turning it on with laundry in the socket
 * disables the door collider, starts the looping wash sound and the animation, and schedules a
 * self-stop after washingTime seconds. It also starts draining the powder and softener trays.
 * Turning it off plays the finish sound, stops the coroutines, re-enables the door and hides the
 * animation. Each tray is a bar whose localScale.x is its fill level; holding a DHEWashingPowder
 * over the tray socket raises the matching bar. A door click cancels the pending timed stop.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using System.Collections.Generic;

namespace Dollhouse.Extensions {
	public class DHEWashingMachineGrandparents : DHInteractive {
		public bool isOn;
		public DHSocket washingSocket;
		public Animator washingAnimation;
		public DHClickableObject washingDoor;
		public AudioClip buttonPush;
		public AudioClip washingSound;
		public AudioClip finishSound;
		public string washingAnimationPlay;

		[Header ("Tray")]
		public DHSocket traySocket;
		public Transform trayPowder;
		public Transform traySoftener;

		public float washingTime = 20.0f;
		public Vector2 powderMinMax = new Vector2 (0.2f, 1.0f);
		public Vector2 softenerMinMax = new Vector2 (0.2f, 1.0f);
		public float washingConsume = 0.01f;

		#region Properties

		public  bool powderIsFull {
			get { return trayPowder.localScale.x >= powderMinMax.y; }
		}

		public  bool softenerIsFull {
			get { return traySoftener.localScale.x >= softenerMinMax.y; }
		}


		#endregion


		DHClickableObject button;
		DHAudioController ac;

		public bool consuming;


		#region mono
		protected override void OnPointerUp (object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			isOn = !isOn;
			ManagerSingleton<DHSoundManager>.Instance.Play (buttonPush, 1.0f, 0.0f, false, true, transform);
			// Drops any pending StopWashing, so an earlier timed stop cannot toggle the machine
			// again after a manual press.
			CancelInvoke ();
			if (isOn) {
				// Washing starts only when the socket holds something and the socket's GameObject
				// is inactive. Otherwise isOn stays true with nothing running.
				if (washingSocket.NumOfChilds > 0 && !washingSocket.gameObject.activeSelf) {
					washingDoor.GetComponent<BoxCollider2D> ().enabled = false;
					ac.Play ();
					washingAnimation.gameObject.SetActive (true);
					washingAnimation.Play (washingAnimationPlay);

					Invoke ("StopWashing", washingTime);
					StartCoroutine (Consume ());
				}
			} else {
				ManagerSingleton<DHSoundManager>.Instance.Play (finishSound, 1.0f, 0.0f, false, true, transform);

				StopAllCoroutines ();
				consuming = false;
				washingDoor.GetComponent<BoxCollider2D> ().enabled = true;
				ac.Stop ();
				washingAnimation.gameObject.SetActive (false);
			}




		}

		IEnumerator Consume ()
		{
			consuming = true;
			if (null == trayPowder || null == traySoftener) {
				StopWashing ();
				yield break;
			}


			bool stop = false;
			// Each pass lowers every bar still above its minimum by washingConsume, and the loop
			// ends once both bars are at or below their minimums. With the defaults, a full bar
			// drains from 1.0 to 0.2 in about 80 passes, each at least 0.1 seconds long.
			while (!stop) {
				stop = true;

				yield return new WaitForSeconds (0.1f);

				if (trayPowder.localScale.x > powderMinMax.x) {
					trayPowder.localScale -= new Vector3 (washingConsume, 0, 0);
					stop = false;
				}
				if (traySoftener.localScale.x > softenerMinMax.x) {
					traySoftener.localScale -= new Vector3 (washingConsume, 0, 0);
					stop = false;
				}
				yield return null;
			}

			consuming = false;
		}

		void StopWashing ()
		{
			// Stopping reuses the press handler, which flips isOn, so it turns the machine off
			// only while isOn is true.
			OnPointerDown (this, WorldPosition);
		}

		void Start ()
		{
			ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (washingSound, false, true, transform);
			ac.Loop = true;
			ac.transform.SetParent (transform);
			ac.transform.localPosition = Vector3.zero;
			ac.LockZToCamera = true;


			washingDoor.OnPointerDown += HandleDoorPointerDown;
			if (null != traySocket && null != trayPowder && null != traySoftener) {
				traySocket.OnDraggableHoldOverMe += TraySocket_OnDraggableHoldOverMe;
			}

			// A machine marked on before play is cleared and then toggled through OnPointerDown,
			// so the full start sequence runs.
			if (isOn && null != this) {
				isOn = false;
				OnPointerDown (this, WorldPosition);
			}

		}

		private   void TraySocket_OnDraggableHoldOverMe (object sender, DHDraggableObject draggable, Vector2 position)
		{
			DHEWashingPowder powder = draggable.GetComponent<DHEWashingPowder> ();
			if (null == powder) {
				return;
			}
			if (powder.type == DHEWashingPowder.item.powder) {

				if (!powderIsFull) {
					if (!consuming && isOn) {
						StartCoroutine (Consume ());
					}
					trayPowder.localScale += new Vector3 (powder.fillSpeed, 0.0f, 0);
				}
			} else if (powder.type == DHEWashingPowder.item.softener) {
				if (!softenerIsFull) {
					if (!consuming && isOn) {
						StartCoroutine (Consume ());
					}

					traySoftener.localScale += new Vector3 (powder.fillSpeed, 0.0f, 0);
				}

			}
		}

		private   void HandleDoorPointerDown (object sender, Vector2 postition)
		{
			CancelInvoke ();
		}

		#endregion
	}
}
