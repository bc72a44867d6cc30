namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;
	using Dollhouse.Extensions;

	/// <summary>
	/// D.H.C. home swing seat.
	/// </summary>
	public class DHCHomeSwingSeat : DHMonoBehaviour {

		/// <summary>
		/// My object.
		/// </summary>
		public Transform myObject;

		/// <summary>
		/// My socket.
		/// </summary>
		public DHSocket mySocket;

		/// <summary>
		/// The duration to go between angles.
		/// </summary>
		public float myDuration = 1.0f;

		/// <summary>
		/// The angle to rotate.
		/// </summary>
		public float myAngle = 30.0f;

		/// <summary>
		/// The sound.
		/// </summary>
		public AudioClip sound;

		/// <summary>
		/// The sound controller.
		/// </summary>
		public DHAudioController soundController;

		/// <summary>
		/// The character.
		/// </summary>
		public DHECharacterController character;

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy () {
			if (null != mySocket) {
				mySocket.OnReceivedObject -= MySocket_OnReceivedObject;
				mySocket.OnRemovedObject -= MySocket_OnRemovedObject;
				mySocket.OnDiscardObject -= MySocket_OnRemovedObject;
				RemoveCharacter ();
			}
		}

		private IEnumerator Start () {
			if (null == myObject || null == mySocket) {
				yield break;
			}

			if (null != sound) {
				soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (sound, true);
				DHUtilities.SetParent (soundController, this);
				soundController.LocalPosition = Vector3.zero;
				ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add (soundController);
				soundController.Loop = true;
				soundController.is3D = true;
			}

			if (0 != mySocket.Count) {
				MySocket_OnReceivedObject (this, mySocket.DraggablesList [0]);
			}

			mySocket.OnReceivedObject += MySocket_OnReceivedObject;
			mySocket.OnRemovedObject += MySocket_OnRemovedObject;
			mySocket.OnDiscardObject += MySocket_OnRemovedObject;
			yield return null;
		}

		/// <summary>
		/// My socket on removed object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void MySocket_OnRemovedObject (object sender, DHDraggableObject draggable) {
			RemoveCharacter ();
			StopAllCoroutines ();
			myObject.localEulerAngles = Vector3.zero;
			if (null != soundController && soundController.IsPlaying) {
				soundController.Stop ();
			}
		}

		/// <summary>
		/// My socket on received object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void MySocket_OnReceivedObject (object sender, DHDraggableObject draggable) {
			ReceiveCharacter (draggable);
			if (null != soundController && !soundController.IsPlaying) {
				soundController.Play ();
			}
			StartCoroutine (Rotate (1, myDuration / 2.0f));
		}

		/// <summary>
		/// Rotate the specified direction and currentDuration.
		/// </summary>
		/// <param name="direction">Direction.</param>
		/// <param name="currentDuration">Current duration.</param>
		private IEnumerator Rotate (int direction, float currentDuration) {
			var endTime = Time.time + currentDuration;
			var startRotation = this.myObject.localEulerAngles.z;
			var endRotation = myAngle * direction;
			while (Time.time < endTime) {
				myObject.localEulerAngles = new Vector3 (
					this.myObject.localEulerAngles.x,
					this.myObject.localEulerAngles.y,
					Mathf.LerpAngle (endRotation, startRotation, (endTime - Time.time) / currentDuration)
				);
				yield return null;
			}
			myObject.localEulerAngles = new Vector3 (
				this.myObject.localEulerAngles.x,
				this.myObject.localEulerAngles.y,
				endRotation
			);
			yield return null;
			StartCoroutine (Rotate (-direction, myDuration));
		}

		/// <summary>
		/// Handles the become visible event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		private void HandleBecomeVisible (object sender) {
			character.LocalRotation = 0;
		}

		/// <summary>
		/// Handles the became invisible event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		private void HandleBecameInvisible (object sender) {
			MySocket_OnRemovedObject (this, (DHDraggableObject)(DHInteractive)character);
		}

		/// <summary>
		/// Receives the character.
		/// </summary>
		/// <param name="draggable">Draggable.</param>
		private void ReceiveCharacter (DHDraggableObject draggable) {
			if (null == character) {
				character = draggable.GetComponent<DHECharacterController> ();
				if (null != character) {
					character.OnBecameVisible += HandleBecomeVisible;
					character.OnBecameInvisible += HandleBecameInvisible;
				}
			}
		}

		/// <summary>
		/// Removes the character.
		/// </summary>
		private void RemoveCharacter () {
			if (null != character && GetComponentInChildren<DHECharacterController> () != character) {
				character.OnBecameVisible -= HandleBecomeVisible;
				character.OnBecameInvisible -= HandleBecameInvisible;
				character = null;
			}
		}
	}
}
