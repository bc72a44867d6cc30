/*
 * Runs a TV that cycles through three channels: two animated objects and a particle effect, each
 * with its own looping sound. Pressing the TV toggles it on or off. Dragging an assigned remote to
 * the left of the TV turns it on and schedules channel changes, and releasing the remote schedules
 * an automatic switch-off after five seconds. Each turn-on advances to the next channel not yet
 * shown; once all three have been shown, the played flags reset so the cycle starts again.
 * Scheduling uses Unity's Invoke by method name, so the TurnOn and TurnOff names must stay
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
	public class DHCTv : DHInteractive
	{
		public AudioClip tvOnSound, tvOffSound, channelSwitchSound;
		public Animator channelOne, channelTwo;
		public DHEInstantiateParticleSystem channelThreePart;
		public AudioClip[] channelSound;

		Vector3 pos;
		ParticleSystem channelThree;
		bool isOn;
		DHAudioController ac;
		/// <summary>
		/// Pairs each channel object with whether it has been shown in the current cycle; the order
		/// matches the channelSound indices.
		/// </summary>
		List<KeyValuePair<GameObject, bool>> channels;
		
		[TargetType(typeof(DHDraggableObject))]
		public RComponent rremote;
		DHDraggableObject remote;

		IEnumerator Start()
		{
			channels = new List<KeyValuePair<GameObject, bool>>
			{
				new KeyValuePair<GameObject, bool>(channelOne.gameObject, false),
				new KeyValuePair<GameObject, bool>(channelTwo.gameObject, false),
				new KeyValuePair<GameObject, bool>(channelThreePart.transform.parent.gameObject, false)
			};

			channelThree = channelThreePart.ParticleSystem;
			
			TurnOffTv();

			// The remote reference may be filled in later, so its events are hooked only once it
			// resolves, checked at each end of frame.
			while (!rremote.IsAssigned())
			{
				yield return new WaitForEndOfFrame();
			}

			remote = rremote.GetTarget<DHDraggableObject>();
			remote.OnPointerUp += HandleOnMouseUp;
			remote.OnPointerDrag += HandleOnMouseDrag;
		}

		void OnDestroy()
		{
			if(remote != null)
			{
				remote.OnPointerUp -= HandleOnMouseUp;
				remote.OnPointerDrag -= HandleOnMouseDrag;
			}
		}

		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			if(isOn)
			{
				CancelInvoke("TurnOff");
				TurnOff();
			}else
			{
				CancelInvoke("TurnOff");
				TurnOn();
			}
		}

		void HandleOnMouseDrag (object sender, Vector2 position)
		{
			if(this.WorldPositionX > position.x)
			{
				pos = position;
				CancelInvoke ("TurnOff");
				
				if(!isOn)
				{
					Invoke ("TurnOn", 1f);
				}
				
				// Each drag event reschedules; because TurnOn cancels every pending TurnOn, the
				// repeat runs only until its first call unless another drag event schedules it
				// again.
				InvokeRepeating ("TurnOn", 2f, 5f);
			}
		}

		void HandleOnMouseUp (object sender, Vector2 position)
		{
			CancelInvoke ("TurnOn");
			
			if (isOn) {
				Invoke ("TurnOff", 5f);
			}else{
				CancelInvoke ("TurnOff");
			}
		}

		void TurnOn()
		{
			if(!isOn)
			{
				TurnOnTvSound();
			}

			CancelInvoke("TurnOff");
			CancelInvoke("TurnOn");
			isOn = true;
			NextChannel();
		}

		void TurnOff()
		{
			if(isOn)
			{
				TurnOffTv();
				TurnOffTvSound();
				isOn = false;			
			}
		}

		void ChangeChannel(GameObject obj)
		{
			obj.SetActive(true);
			PlaySound(channelSwitchSound);
		}

		bool ChannelPlayed()
		{
			foreach(KeyValuePair<GameObject, bool> item in channels)
			{
				if(item.Value==false)
				{
					return false;
				}
			}
			return true;
		}

		public void TurnOnTvSound()
		{
			StopAllSound ();
			PlaySound(tvOnSound);
		}

		public void TurnOffTvSound()
		{
			StopAllSound ();
			PlaySound(tvOffSound);
		}
		DHAudioController aud, aud1;
		/// <summary>
		/// aud1 carries one-shot effect sounds and aud the looping channel sound; each new clip
		/// stops the previous one on the same controller.
		/// </summary>
		void PlaySound(AudioClip audio, bool isChannel = false)
		{
			if (!isChannel) {
				if (aud1 != null) {
					aud1.Stop();
				}
				aud1 = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (audio, false, false);
				aud1.Loop = false;
				aud1.Volume = 1f;
				aud1.is3D = true;
				aud1.Parent = this.transform;
				aud1.Distance = 21;
				aud1.MaxDistance = 26;
				aud1.Spread = 0.5f;
				aud1.LockZToCamera = true;
				aud1.Rolloff = AudioRolloffMode.Custom;
				aud1.Play ();
			} else {
				if (aud != null) {
					aud.Stop();
				}
				aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (audio, false, false);
				aud.Loop = true;
				aud.Volume = 1f;
				aud.is3D = true;
				aud.Parent = this.transform;
				aud.Distance = 21;
				aud.MaxDistance = 26;
				aud.Spread = 0.5f;
				aud.LockZToCamera = true;
				aud.Rolloff = AudioRolloffMode.Custom;
				aud.Play ();
			}
		}

		/// <summary>
		/// Stops only the looping channel sound; one-shot effects on aud1 keep playing.
		/// </summary>
		public void StopAllSound()
		{
			if (aud != null) {
				aud.Stop();
			}
		}

		public void NextChannel()
		{
			TurnOffTv();

			for (int i = 0; i < channels.Count; i++) {
				KeyValuePair<GameObject, bool> item = channels[i];
				if (item.Value == false) {
					channels[i] = new KeyValuePair<GameObject, bool> (channels[i].Key, true);
					ChangeChannel (channels [i].Key);
					StopAllSound ();
					PlaySound (channelSound[i], true);
					break;
				}
			}
		}

		public void TurnOffTv()
		{
			for(int i=0; i<channels.Count; i++)
			{
				KeyValuePair<GameObject, bool> item = channels[i];
				item.Key.SetActive(false);
			}

			// Example: after channel three is shown, the next NextChannel call reaches this point
			// with all flags true, clears them, and then picks channel one.
			if(ChannelPlayed())
			{
				for(int i=0; i<channels.Count; i++)
				{
					channels[i] = new KeyValuePair<GameObject, bool> (channels[i].Key, false);
				}
			}
		}
	}
}
