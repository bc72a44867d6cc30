/*
 * Swings an object back and forth around its local Z axis while it sits in a socket whose tag is
 * listed, or while it is pressed when rotateOnHold is set. StartRotate launches a chain of Rotate
 * coroutines. Each one swings one way and then starts the next swing the other way. StopRotate
 * ends the chain after an optional delay and resets the angle to zero. While a parent character
 * controller is cached, its visibility and menu events stop and restart the swing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	public class DHEOnReceiveRotation : DHInteractive 
	{
		/// <summary>
		/// Full swing width in degrees. The first swing covers half of it, so the motion centres on
		/// the start angle: 30 gives 0 to 15, then 15 to -15, then back to 15.
		/// </summary>
		public float myAngle = 30f;
		/// <summary>
		/// Seconds for one full swing; the first half-swing takes half of this.
		/// </summary>
		public float myDuration = 1.0f;
		public List<DHTagsDefinitions.SensitiveType> mySockets;

		/// <summary>
		/// Pause before every swing, not only the first one; the sound also waits for it.
		/// </summary>
		public float myStartDelay;
		/// <summary>
		/// Delay used on pointer release and socket removal before the swing stops; the object
		/// keeps swinging during it.
		/// </summary>
		public float myEndDelay;
		public bool rotateOnHold = false;

		[Header("Audio")]
		public AudioClip mySound;
		public DHAudioController mySoundController;
		public float myVolume = 1;
		public float myPitch = 1;

		public bool isRotating = false;

		bool receivedMySocket= false;
		ParticleSystem ps;
		DHECharacterController character;
		
		IEnumerator Start()
		{
			
			if(mySound != null && mySoundController == null)
			{
				// Looping controller, with playOnAwake turned off so it stays silent until a swing
				// begins.
				mySoundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (mySound, true, false, null);
				mySoundController.Loop = true;
				mySoundController.transform.SetParent (this.transform);
				mySoundController.transform.localPosition = new Vector3 (0,0,0);
				mySoundController.LockZToCamera = true;
				mySoundController.Volume = myVolume;
				mySoundController.Pitch = myPitch;
				mySoundController.GetComponent<AudioSource>().playOnAwake = false;
			}
	

			// An object that starts out parented to a socket is handled as if it had just been
			// received, so it begins swinging at once from a zero angle.
			if(this.transform.parent.GetComponent<DHSocket>())
			{
				this.transform.localEulerAngles = Vector3.zero;
				this.OnOverSocketRecieve (this, this.transform.parent.GetComponent<DHSocket>() );
			}

			character = GetComponentInParent<DHECharacterController> ();


			ps = GetComponentInChildren<ParticleSystem>();
			yield return null;
		}

		protected override void OnPointerDrag (object sender, Vector2 position)
		{
			base.OnPointerDrag (sender,position);
		}

		protected override void OnOverSocketRecieve (object sender, Dollhouse.Core.DHSocket socket)
		{
			base.OnOverSocketRecieve (sender,socket);

			if(mySockets.Contains( socket.socketTag))
			{
				receivedMySocket = true;
				if(mySoundController != null)
				{
					mySoundController.is3D = true;
				}
				StartRotate();
			}
		}

		void HandleCharacterStart(object sender)
		{
			StartRotate();
		}

		void HandleCharacterStop(object sender)
		{
			StopRotate(0);
		}

		protected override void OnRemovedFromSocket (object sender, Dollhouse.Core.DHSocket socket)
		{
			base.OnRemovedFromSocket (sender, socket);
			if(mySockets.Contains(socket.socketTag))
			{
				if (character) {
					  character.onManualAddToMenu -= HandleCharacterStop;
					  character.OnBecameInvisible -= HandleCharacterStop;
					  character.OnBecameVisible -= HandleCharacterStart;
					character = null;
				}
				StopRotate (myEndDelay);
			}
		}

		void StartParticleSystem()
		{
			if(ps != null && ps.isPlaying == false)
			{
				ps.Play ();

			}
		}

		void StopParticleSystem()
		{
			if(ps != null && ps.isPlaying == true)
			{
				ps.Stop ();

			}
		}
		
		public void StartRotate()
		{
			isRotating = true;

			// Subscribes only when no controller is cached, so repeated starts do not add
			// duplicate handlers.
			if (character == false) {
				character = GetComponentInParent<DHECharacterController> ();
				if (character) {
					character.onManualAddToMenu += HandleCharacterStop;
					character.OnBecameInvisible += HandleCharacterStop;
					character.OnBecameVisible += HandleCharacterStart;
				}
			}

			// Cancels any running swing or pending delayed stop before starting over.
			StopAllCoroutines ();
			StartParticleSystem ();

			// Half duration and half angle take the first swing from the current angle out to one
			// side of the centre.
			StartCoroutine (Rotate (1, myDuration / 2, myAngle / 2, transform.localEulerAngles.z));
		}

		public void StopRotate(float delay = 0)
		{
			StopParticleSystem ();

			StartCoroutine (StartStopRotate(delay));
		}

		private IEnumerator StartStopRotate(float delay)
		{
			// Swinging and sound continue during the delay, and a StartRotate call in this window
			// cancels the stop.
			yield return new WaitForSeconds (delay);
			isRotating = false;
			if(mySoundController != null)
			{
				if(mySoundController.IsPlaying)
					mySoundController.Stop ();
			}

			StopAllCoroutines ();
			this.transform.localEulerAngles = Vector3.zero;
		}

		private IEnumerator Rotate(int direction, float currentDuration, float currentAngle, float initRotation = 0)
		{
			yield return new WaitForSeconds(myStartDelay);

			if (mySoundController != null)
			{
				if(mySoundController.IsPlaying == false)
					mySoundController.Play ();
			}

			float endTime = Time.time + currentDuration;

			float startRotation = initRotation;

			// A zero or negative X scale mirrors the object, so the direction is flipped to keep
			// the swing looking the same on screen.
			float endRotation = !(transform.localScale.x > 0) ? initRotation - currentAngle * direction : initRotation + currentAngle * direction;
			while(Time.time < endTime) {

				// The lerp factor falls from 1 to 0 as time passes, so the angle moves from
				// startRotation towards endRotation.
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Mathf.LerpAngle(endRotation, startRotation,  (endTime - Time.time) / currentDuration));
				yield return null;
			}
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, endRotation);
			yield return null;

			// Each swing starts its successor with the opposite direction and the full angle, so
			// the chain runs until StopAllCoroutines ends it.
			StartCoroutine (Rotate (-direction, myDuration, myAngle, transform.localEulerAngles.z));
		}

		protected override void OnPointerDown(object sender, Vector2 position)
		{
			base.OnPointerDown (sender, position);
			// Press-to-rotate plays the sound as 2D, while socket rotation switches it to 3D.
			if(rotateOnHold == true)
			{
				if(mySoundController != null)
				{
					mySoundController.is3D = false;
				}
				StartRotate();
			}

		}
		
		protected override void OnPointerUp (object sender, Vector2 position)
		{
			base.OnPointerUp (sender,position);
			if(isRotating)
			{
				StopRotate(myEndDelay);
			}
		}
		protected override void OnOverSocketUp (object sender, Dollhouse.Core.DHSocket socket)
		{
			base.OnOverSocketUp (sender,socket);
			// Dropping while rotating stops at once, without myEndDelay.
			if(isRotating )
			{
				StopRotate(0);
			}
		}

		void OnDestroy()
		{
			if (character) {
				  character.onManualAddToMenu -= HandleCharacterStop;
				  character.OnBecameInvisible -= HandleCharacterStop;
				  character.OnBecameVisible -= HandleCharacterStart;
			}
		}
    }
}
