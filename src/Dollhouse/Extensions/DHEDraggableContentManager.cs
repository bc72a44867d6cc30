/*
 * Hides chosen parts of a character while this draggable accessory sits in a socket whose tag is
 * listed in socketTags. Start subscribes to the draggable's socket events. A matching receive
 * caches the parent character, subscribes to its visibility events and hides the parts. A matching
 * removal unsubscribes and clears the cached character. All showing and hiding goes through
 * ShowHideObjects, which acts only while a character is cached.
 */
using UnityEngine;

using System.Collections.Generic;

using Dollhouse.Core;
using Dollhouse.MasterConstructor;
using Dollhouse.Utilities;

namespace Dollhouse.Extensions
{
	public class DHEDraggableContentManager : MonoBehaviour
	{
		/// <summary>
		/// Bit flags that can be combined, one bit per part group; for example 9 (1 &lt;&lt; 0 plus
		/// 1 &lt;&lt; 3) selects both gloves and hat.
		/// </summary>
		[EnumFlags] public HideTag hideTags;
		[TagType(DHTagsDefinitions.TagCategory.Type.Socket)] public List<DHTagsDefinitions.SensitiveType> socketTags;
		public bool showHiddenObjectsInMenu;

		DHDraggableObject draggable;
		DHECharacterController character;

		public enum HideTag
		{
			CharacterGloves = 1 << 0,
			CharacterHair = 1 << 1,
			CharacterWig = 1 << 2,
			CharacterHat = 1 << 3,
			CharacterItems = 1 << 4,
			CharacterAccessory = 1 << 5,
			CharacterGlasses = 1 << 6,
			CharacterMask = 1 << 7,
			CharacterMouth = 1 << 8
		}

		void Start ()
		{
			draggable = GetComponent<DHDraggableObject>();
			// Without a draggable there are no socket events to react to, so the component turns
			// itself off.
			if(draggable == null)
			{
				enabled = false;
				return;
			}

			draggable.OnOverSocketRecieve += OnSocketReceive;
			draggable.OnRemovedFromSocket += OnRemovedFromSocket;
		}

		void OnDestroy ()
		{
			// Start may have disabled the component before subscribing, leaving nothing to
			// unsubscribe.
			if(draggable == null)
				return;

			draggable.OnOverSocketRecieve -= OnSocketReceive;
			draggable.OnRemovedFromSocket -= OnRemovedFromSocket;
		}

		void OnSocketReceive (object sender, DHSocket socket)
		{
			// Sockets whose tag is not listed are ignored; the character is searched for upward
			// from the draggable, and the method returns without change if none is found.
			if(socketTags.Contains(socket.socketTag))
			{
				DHECharacterController character = draggable.GetComponentInParent<DHECharacterController>();
				if(character == null)
					return;

				this.character = character;
				this.character.OnBecameInvisible += OnCharacterMenuEnter;
				this.character.OnBecameVisible += OnCharacterMenuExit;
				ShowHideObjects(false);
			}
		}

		void OnRemovedFromSocket (object sender, DHSocket socket)
		{
			// With no cached character, no matching receive happened, so there is nothing to undo.
			if(!character)
				return;

			if(socketTags.Contains(socket.socketTag))
			{
				this.character.OnBecameInvisible -= OnCharacterMenuEnter;
				this.character.OnBecameVisible -= OnCharacterMenuExit;
				ShowHideObjects(true);
				this.character = null;
			}
		}

		void OnCharacterMenuEnter (object sender)
		{
			if(!character)
				return;

			// While the character is invisible, the parts are shown if showHiddenObjectsInMenu is
			// true and stay hidden if it is false.
			ShowHideObjects(showHiddenObjectsInMenu);
		}

		void OnCharacterMenuExit (object sender)
		{
			if(!character)
				return;
			
			ShowHideObjects(false);
		}

		public void ShowHideObjects (bool show)
		{
			if(!character)
				return;

			// Each flag is tested on its own; with hideTags 9, only the gloves and hat blocks run.
			if((hideTags & HideTag.CharacterGloves) == HideTag.CharacterGloves)
			{
				ShowHide(character.socketData.gloveLeft.transform, show);
				ShowHide(character.socketData.gloveRight.transform, show);
			}

			if((hideTags & HideTag.CharacterHair) == HideTag.CharacterHair)
			{
				// Hair is not switched on or off; it swaps between visualData's normal and safe
				// hair.
				if(show)
					character.visualData.NormalHair();
				else
					character.visualData.SafeHair();
			}
				
			if((hideTags & HideTag.CharacterWig) == HideTag.CharacterWig)
				ShowHide(character.socketData.wig.transform, show);

			if((hideTags & HideTag.CharacterHat) == HideTag.CharacterHat)
				ShowHide(character.socketData.hat.transform, show);
			
			if((hideTags & HideTag.CharacterItems) == HideTag.CharacterItems)
			{
				ShowHide(character.socketData.leftHand.transform, show);
				ShowHide(character.socketData.rightHand.transform, show);
			}
			
			if((hideTags & HideTag.CharacterAccessory) == HideTag.CharacterAccessory)
				ShowHide(character.socketData.accesory.transform, show);

			if((hideTags & HideTag.CharacterGlasses) == HideTag.CharacterGlasses)
				ShowHide(character.socketData.glasses.transform, show);

			if((hideTags & HideTag.CharacterMask) == HideTag.CharacterMask)
				ShowHide(character.socketData.mask.transform, show);

			if((hideTags & HideTag.CharacterMouth) == HideTag.CharacterMouth)
				ShowHide(character.socketData.mouth.transform, show);
		}
		
		void ShowHide (Transform t, bool show)
		{
			// A null transform is skipped instead of throwing.
			if(t)
				t.gameObject.SetActive(show);
		}
	}
}
