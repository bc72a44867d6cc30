/*
 * Rotates this interactive while it sits in a character's right-hand socket. With a character
 * controller above the socket, the rotation follows its state changes: -67.8 for Sitting, and the
 * current socket tag's rotate otherwise. Without one, a mannequin above the socket whose outfit is
 * Sitting gets the sitting angle once. Removal and destruction detach the state handler.
 */
using UnityEngine;

using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHERotateDraggableWithHand : DHInteractive
    {

		private DHECharacterController character;
		private DHECharacterMannequin mannequin;

		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);

			if((string)socket.socketTag != "Default\\CharRightHand")
			{
				return;
			}

			character = socket.GetComponentInParent<DHECharacterController>();

			if(character)
			{
				character.OnStateChanged += OnStateChanged;
				// Applying the state right away gives the rotation for the state the character
				// already has.
				OnStateChanged(character.charState);
			}
			else
			{
				mannequin = socket.GetComponentInParent<DHECharacterMannequin>();
				if(mannequin && mannequin.outfitState == DHEClothing.ClothStateType.Sitting && socket.socketTag.name == "Default\\CharRightHand")
				{
					OnStateChanged(CharState.Sitting);
				}
			}		
		}

		protected override void OnRemovedFromSocket(object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket(sender, socket);

			if(character)
			{
				character.OnStateChanged -= OnStateChanged;
			}
			character = null;
		}

		void OnDestroy()
		{
			if(character)
			{
				character.OnStateChanged -= OnStateChanged;
			}
		}

		void OnStateChanged (CharState state)
		{
			switch(state)
			{
				case CharState.Sitting:
				LocalRotation = -67.8f;
				break;
				
				default:
					// The non-sitting angle comes from the tag of the socket the draggable
					// currently occupies.
					LocalRotation = GetComponent<DHDraggableObject>().CurrentSocketTag.rotate;
				break;


			}
		}
 
    }
}
