/*
 * Keeps a looping clip playing for the item's whole life and makes it audible by switching the
 * volume between 0 and 1, together with the child particle system and isPlaying. The character
 * found above the item at start, or reached through a socket it lands in, becomes tempChar. That
 * character's visibility and menu events then mute or unmute the item, and the chosen hands are
 * blocked. Leaving that socket, or being released away from any character, restores the hands,
 * mutes the item and drops the subscriptions.
 */
using UnityEngine;
using Valve.VR;
using Dollhouse.Core;

namespace Dollhouse.Extensions{
	public class DHEInstrument : DHInteractive {
		public AudioClip loopSound;
		public bool isPlaying;
		public enum DisableHands : byte {None, Left, Right, Both}
		public DisableHands disableHands;
		/// <summary>
		/// The character whose events are subscribed; HandleStop sets it back to null.
		/// </summary>
		DHECharacterController tempChar;
		DHAudioController ac;
		ParticleSystem ps;
		
		protected override void Awake(){
			base.Awake ();

		}
		// Use this for initialization
		void Start () {
			// Volume 0 is the only way the item goes silent; the clip keeps looping underneath.
			ac = DHSoundManager.Instance.AllocForCustomUse(loopSound, false, true, transform);
			ac.Loop = true;
			ac.LockZToCamera = true;
			ac.Volume = 0;
			ac.Play ();
			ps = GetComponentInChildren <ParticleSystem>();
			if (ps) ps.Stop ();
			tempChar = GetComponentInParent <DHECharacterController>();
			if (tempChar == null) return;
			tempChar.OnBecameVisible += HandleVisible;
			tempChar.OnBecameInvisible += HandleInvisible;
			tempChar.onManualAddToMenu += HandleManualAdd;
			HandleHands (false);
		}


		protected override void OnDestroy(){
			base.OnDestroy ();
			if (tempChar == null) return;
			tempChar.OnBecameVisible -= HandleVisible;
			tempChar.OnBecameInvisible -= HandleInvisible;
			tempChar.onManualAddToMenu -=HandleManualAdd;
		}
		
		void HandleVisible (object sender){
			ac.Volume = 1;
			if (ps) ps.Play ();
			isPlaying = true;
		}
		
		void HandleInvisible (object sender){
			ac.Volume = 0;
			if (ps) ps.Stop ();
			isPlaying = false;
		}
		
		/// <summary>
		/// Unlike HandleStop, this keeps the subscriptions, so the next visibility event sounds the
		/// item again.
		/// </summary>
		void HandleManualAdd(object sender){
			ac.Volume = 0;
			if (ps) ps.Stop ();
			isPlaying = false;
		}

		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve (sender, socket);
			if(socket.GetComponentInParent <DHECharacterController>() != null){
				ac.Volume = 1;
				if (ps) ps.Play ();
				isPlaying = true;
				tempChar = socket.GetComponentInParent <DHECharacterController>();
				if (tempChar == null) return;
				tempChar.OnBecameInvisible += HandleInvisible;
				tempChar.OnBecameVisible += HandleVisible;
				tempChar.onManualAddToMenu += HandleManualAdd;
				HandleHands (false);
			}
		}

		protected override void OnRemovedFromSocket (object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket (sender, socket);
			if(socket.GetComponentInParent <DHECharacterController>() != null){
				// This must run before HandleStop, because HandleHands does nothing once tempChar
				// is null.
				HandleHands (true);
				HandleStop ();
			}		
		}

		protected override void OnPointerUp(object sender, Vector2 position){
			base.OnPointerUp (sender, position);
			if(GetComponentInParent <DHECharacterController>() == null){
				HandleStop ();
			}
		}

		void HandleStop(){
			ac.Volume = 0;
			if (ps) ps.Stop ();
			isPlaying = false;
			if (tempChar == null) return;
			tempChar.OnBecameInvisible -= HandleInvisible;
			tempChar.OnBecameVisible -= HandleVisible;
			tempChar.onManualAddToMenu -=HandleManualAdd;
			tempChar = null;	
		}
		
		void HandleHands(bool enable){
			if (tempChar == null) return;
			// For example, Left with enable false sets the left hand's limit to 0 and discards its
			// items, while the right hand is left unchanged.
			int tempVal = enable ?  1 : 0;
			if (disableHands == DisableHands.Both || disableHands == DisableHands.Left ){			
				tempChar.socketData.leftHand.maxAcceptedItems = tempVal;
				if (!enable) 	tempChar.socketData.leftHand.DiscardAll ();
			}
			if (disableHands == DisableHands.Both || disableHands == DisableHands.Right ){		
				tempChar.socketData.rightHand.maxAcceptedItems = tempVal;
				if (!enable) 	tempChar.socketData.rightHand.DiscardAll ();
			}
			
		}

		
	}
}
