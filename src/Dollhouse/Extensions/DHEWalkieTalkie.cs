/*
 * Turns its sprite on when placed in a socket, and plays the on sound when that socket is a left
 * or right hand. Removal turns the sprite off, plays the off sound for hands and forgets the
 * character. When a character hovers over it, a voice clip matching that character's gender plays.
 */
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;


namespace Dollhouse.Extensions
{		 	
	public class DHEWalkieTalkie : DHInteractive
	{
		public List<AudioClip> maleSounds;
		public List<AudioClip> femaleSounds;
		public SpriteRenderer onSprite;
		public AudioClip onSound;
		public AudioClip offSound; 
		public DHSocketTag leftHand;
		public DHSocketTag rightHand; 

        DHAudioController maleSound;
        DHAudioController femaleSound;
        DHHovering tempDraggable;
        DHECharacterController character;
		
		

		protected override void OnPointerUp (object sender, Vector2 position)
		{
			
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
           
        }

        protected override void OnOverSocketRecieve (object  sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);
			
			// Hands are recognised by comparing tag names, so any socket tag with the same name
			// also matches.
			if(socket.socketTag.name == leftHand.socketTag.name || socket.socketTag.name == rightHand.socketTag.name)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(onSound, 1,0, false, false, null, false, false, 1);
			}
			onSprite.enabled = true;
		}

		protected override void OnOverHoverEnter (object sender, DHHovering hover)
		{
			base.OnOverHoverEnter(sender, hover);
			tempDraggable = hover;
			

			// If the hover has no character parent, the previously stored character is kept and
			// can still trigger a voice.
			if(tempDraggable.GetComponentInParent<DHECharacterController>() != null)
			{
				character = tempDraggable.GetComponentInParent<DHECharacterController>();	
			}

			if(character != null && character.gender == CharacterGender.Male)		
			{
				// Random.Range(0,2) returns 0 or 1, so only the first two clips are used and each
				// list needs at least two.
				maleSound = ManagerSingleton<DHSoundManager>.Instance.Play(maleSounds[Random.Range(0,2)], 1,0, false, false, null, false, false, 1);
				femaleSound = null;
			}
			else if(character != null && character.gender == CharacterGender.Female)
			{
				femaleSound = ManagerSingleton<DHSoundManager>.Instance.Play(femaleSounds[Random.Range(0,2)], 1,0, false, false, null, false, false, 1);
				maleSound = null;
			}

		}

		protected override void OnRemovedFromSocket (object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket(sender, socket);
			onSprite.enabled = false;

			if(socket.socketTag.name == leftHand.socketTag.name ||
				socket.socketTag.name == rightHand.socketTag.name)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(offSound, 1,0, false, false, null, false, false, 1);
			}
			character = null;
		}

		void Start()
		{

		}
	}
} 
