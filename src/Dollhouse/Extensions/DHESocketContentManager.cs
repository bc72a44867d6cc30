/*
 * Hides chosen parts of a character while that character sits in the socket on the same object,
 * and shows them again when it leaves. The socket's receive and remove events drive this. While a
 * character is tracked, its invisible event shows the parts and its visible event hides them again
 * if the character is still in the socket. hideTags selects which parts are affected.
 */
using UnityEngine;
using System.Linq;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    //-----------------------------------------------------------------
    // This script manages socket contents, like hiding/showing parts of the character/items based on socket states
    //-----------------------------------------------------------------
    public class DHESocketContentManager : DHMonoBehaviour
    {
        /// <summary>
        /// Combination of HideTag bits; each set bit is handled on its own.
        /// </summary>
        [EnumFlags]
        public HideTag hideTags;
        private DHSocket socket;
        private DHECharacterController character;

        /// <summary>
        /// Without a DHSocket on this object the component disables itself and subscribes to
        /// nothing.
        /// </summary>
        void Start()
        {
            socket = GetComponent<DHSocket>();
            if (socket == null)
            {
                enabled = false;
                return;
            }
            socket.OnReceivedObject += OnSocketReceive;
            socket.OnRemovedObject += OnSocketRemove;
        }
        /// <summary>
        /// Removes every subscription made, so the socket and the character stop calling into a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            if (socket == null)
                return;
            socket.OnReceivedObject -= OnSocketReceive;
            socket.OnRemovedObject -= OnSocketRemove;
            if (character != null)
            {
                character.OnBecameInvisible -= OnCharacterMenuEnter;
                character.OnBecameVisible -= OnCharacterMenuExit;
            }
        }

        /// <summary>
        /// Draggables without a character controller are ignored. The latest character received
        /// becomes the tracked one, and its parts are hidden at once.
        /// </summary>
        private void OnSocketReceive(object sender, DHDraggableObject draggable)
        {
            var character = draggable.GetComponent<DHECharacterController>();
            if (character == null)
            {
                return;
            }
            this.character = character;
            this.character.OnBecameInvisible += OnCharacterMenuEnter;
            this.character.OnBecameVisible += OnCharacterMenuExit;
            ShowHideObjects(false);
        }

        private void OnSocketRemove(object sender, DHDraggableObject draggable)
        {
            // Acts only for the tracked character; the reference stays set after removal.
            if(character == null || draggable.GetComponent<DHECharacterController>() != character)
            {
                return;
            }
            this.character.OnBecameInvisible -= OnCharacterMenuEnter;
            this.character.OnBecameVisible -= OnCharacterMenuExit;
            ShowHideObjects(true);
        }

        private void OnCharacterMenuEnter(object sender)
        {
            ShowHideObjects(true);
        }

        private void OnCharacterMenuExit(object sender)
        {
            // Hides the parts again only while the tracked character is still listed in the
            // socket; with no character or an empty socket nothing happens.
            if (!character || socket.Count == 0)
                return;
            if (socket.DraggablesList.Contains(character.DraggableObject))
                ShowHideObjects(false);
        }

        /// <summary>
        /// Example: hideTags with Gloves and Hat set, value 9, toggles both gloves and the hat and
        /// leaves all other parts as they are. Hair is never deactivated; it switches between
        /// NormalHair and SafeHair instead.
        /// </summary>
        public void ShowHideObjects(bool show)
        {
            if (character)
            {
                if ((hideTags & HideTag.CharacterGloves) == HideTag.CharacterGloves)
                {
                    ShowHide(character.socketData.gloveLeft.transform, show);
                    ShowHide(character.socketData.gloveRight.transform, show);
                }
                if ((hideTags & HideTag.CharacterHair) == HideTag.CharacterHair)
                {
                    if (show)
                    {
                        character.visualData.NormalHair();
                    }
                    else
                    {
                        character.visualData.SafeHair();
                    }
                }
                if ((hideTags & HideTag.CharacterWig) == HideTag.CharacterWig)
                {
                    ShowHide(character.socketData.wig.transform, show);
                }
                if ((hideTags & HideTag.CharacterHat) == HideTag.CharacterHat)
                {
                    ShowHide(character.socketData.hat.transform, show);
                }
                if ((hideTags & HideTag.CharacterItems) == HideTag.CharacterItems)
                {
                    ShowHide(character.socketData.leftHand.transform, show);
                    ShowHide(character.socketData.rightHand.transform, show);
                }
                if ((hideTags & HideTag.CharacterAccessory) == HideTag.CharacterAccessory)
                {
                    ShowHide(character.socketData.accesory.transform, show);
                }
                if ((hideTags & HideTag.CharacterGlasses) == HideTag.CharacterGlasses)
                {
                    ShowHide(character.socketData.glasses.transform, show);
                }
                if ((hideTags & HideTag.CharacterMask) == HideTag.CharacterMask)
                {
                    ShowHide(character.socketData.mask.transform, show);
                }
            }
        }

        /// <summary>
        /// Missing or destroyed parts fail Unity's object truth test and are skipped.
        /// </summary>
        private void ShowHide(Transform t, bool show)
        {
            if (t)
            {
                t.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// One bit per part; the eight flags fill the whole byte.
        /// </summary>
        public enum HideTag : byte
        {
            CharacterGloves = (1 << 0),
            CharacterHair = (1 << 1),
            CharacterWig = (1 << 2),
            CharacterHat = (1 << 3),
            CharacterItems = (1 << 4),
            CharacterAccessory = (1 << 5),
            CharacterGlasses = (1 << 6),
            CharacterMask = (1 << 7),
        }


    }
}
