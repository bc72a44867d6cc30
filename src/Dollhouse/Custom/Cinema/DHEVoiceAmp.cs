/*
 * Plays a random male or female voice clip and a particle effect when a character's draggable puts
 * this prop into a socket, and stops both when it is removed. The gender comes from the
 * DHECharacterController found on the sender's parents. DHSoundManager returns a controller for
 * each clip, which is kept so that removal can stop it. Before a save, the particles are cleared
 * and the playing flag is reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
	public class DHEVoiceAmp : DHInteractive 
	{
		public List<AudioClip> maleVoices;
		public List<AudioClip> femaleVoices;
		public bool loopSound;
		public bool is3D;
		public ParticleSystem ps; 
		public DHEInstantiateParticleSystem instPart;

		public DHAudioController acMale;
		public DHAudioController acFemale;
		public DHDraggableObject tempDraggable;
		public DHECharacterController character;

		public bool voiceIsPlaying = false;



		protected override void OnPointerUp (object sender, Vector2 position)
		{

		}

		void HandleMenu()
		{
			if(null != character)
			{
				// Under a BottomMenu the particles stop; otherwise they start, and a voice plays
				// unless one already is.
				if(null != character.GetComponentInParent<BottomMenu>()) 
				{
					if(ps.isPlaying)
						ps.Stop();
					foreach (AudioClip var in GetComponentsInChildren<AudioClip>())
					{
						Destroy(var);
					}
				}
				else
				{
					if(!ps.isPlaying)
					{
						ps.Play();
					}

					 if(!voiceIsPlaying)
					 {
						PlayMySound();
					 }
				}
			}			

		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{

		}


		protected override void OnOverSocketRecieve (object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);
			tempDraggable = (DHDraggableObject)sender;
			// If the sender has no DHECharacterController parent, only the base handling runs,
			// with no particles or voice.
			if(tempDraggable.GetComponentInParent<DHECharacterController>() != null)
			{
				character = tempDraggable.GetComponentInParent<DHECharacterController>();	
			}
			else
			{
				return;
			}

			ps.Play();

			PlayMySound();
		}

		protected override void OnRemovedFromSocket (object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket(sender, socket);

			character = null;

			if(acMale != null)
				acMale.Stop();
			if(acFemale != null)
				acFemale.Stop();

			ps.Stop();
			voiceIsPlaying = false;

		}

		void PlayMySound()
		{
			if(character.gender == CharacterGender.Male)		
			{
				// Random.Range with ints excludes the upper bound, so any clip can be chosen, but
				// an empty list fails here. In 3D the controller also joins the manager's
				// lockZToCamera list. Any other gender plays nothing yet still sets
				// voiceIsPlaying.
				acMale = ManagerSingleton<DHSoundManager>.Instance.Play(maleVoices[Random.Range(0, maleVoices.Count)], 1,0, loopSound, is3D, transform, false, false, 1);
				if(is3D)
					ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add(acMale);
				acFemale = null;
			}
			else if(character.gender == CharacterGender.Female)
			{
				acFemale = ManagerSingleton<DHSoundManager>.Instance.Play(femaleVoices[Random.Range(0, femaleVoices.Count)], 1,0, loopSound, is3D, transform, false, false, 1);
				if(is3D)
					ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add(acFemale);
				acMale = null;
			}
			voiceIsPlaying = true;
		}

		void Start()
		{
			// ps comes from instPart and must exist before the socket callbacks use it.
			ps = instPart.ParticleSystem;
		 	ps.Stop();
			DHSharing.Instance.onBeforeSave += HandleBeforeSave;
			InvokeRepeating("HandleMenu", 1f, 1f);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
		}

		void HandleBeforeSave()
		{
			if(null != ps)
			{
				ps.Stop();
				ps.Clear();
			}
			voiceIsPlaying = false;
		}
	}
} 
