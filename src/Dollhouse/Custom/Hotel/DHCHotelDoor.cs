/*
 * Shows key and card sprites on a door when matching items sit in its two sockets, and limits what
 * each socket accepts. Start sets both sprite groups from the current socket counts, then
 * subscribes shared receive and remove handlers plus a filter for each socket. The handlers tell
 * the sockets apart by whether the sender's name contains key_socket. They turn the matching
 * sprite group on or off and hide the draggable's own main sprite while it sits in a socket.
 */
using UnityEngine;
using Dollhouse.Core;
using System;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCHotelDoor : DHMonoBehaviour
    {
        public DHSocket keySocket;
        public DHSocket cardSocket;
        public SpriteRenderer[] keySprite;
        public SpriteRenderer[] cardSprite;
        /// <summary>
        /// Selects the key name the key socket accepts: 0, 1 and 2 pick one of three names, and any
        /// other value falls back to the name for 0.
        /// </summary>
        public int keytype;

        DHEDoor door;

        // Use this for initialization
        void Start()
        {


            if (keySocket.Count>0)
            {
                SetSprites(keySprite, true);
            }
            else
            {
                SetSprites(keySprite, false);
            }
            if (cardSocket.Count>0)
            {
                SetSprites(cardSprite, true);
            }
            else
            {
                SetSprites(cardSprite, false);
            }

            keySocket.OnReceivedObject += HandleRecieve;
            keySocket.OnRemovedObject += HandleRemove;
            cardSocket.OnReceivedObject += HandleRecieve;
            cardSocket.OnRemovedObject += HandleRemove;
            // Each socket gets its own filter: the key socket checks against keytype, the card
            // socket against a card name.
            keySocket.draggableIgnoreInterogations += IgnoreDraggable;
            cardSocket.draggableIgnoreInterogations += IgnoreDraggableCard;

        }

        void SetSprites(SpriteRenderer[] sr, bool en = true)
        {
            for (int i = 0; i < sr.Length; i++)
            {
                sr[i].enabled = en;
            }
        }

        bool IgnoreDraggableCard(DHDraggableObject dho, Vector2 pos)
        {

            // Matching is a substring test on the object's name, so a clone named
            // hoteldndcard(Clone) also passes.
            if (dho.name.Contains("hoteldndcard"))
            {
                return false;
            }
            return true;
        }

        bool IgnoreDraggable(DHDraggableObject dho, Vector2 pos)
        {
            string keyToolName = string.Empty;
            switch (keytype)
            {
                case 0:
                    keyToolName = "hotelkey_pink";
                    break;
                case 1:
                    keyToolName = "hotelkey_green";
                    break;
                case 2:
                    keyToolName = "hotelkey_red";
                    break;
                default:
                    keyToolName = "hotelkey_pink";
                    break;
            }

            // Returning false lets the draggable in; every other name is ignored by the socket.
            if (dho.name.Contains(keyToolName))
            {
                return false;
            }
            return true;
        }

        void OnDestroy()
        {
            if (keySocket != null)
            {
                keySocket.OnReceivedObject -= HandleRecieve;
                keySocket.OnRemovedObject -= HandleRemove;
                keySocket.draggableIgnoreInterogations -= IgnoreDraggable;

            }
            if (cardSocket != null)
            {
                cardSocket.OnReceivedObject -= HandleRecieve;
                cardSocket.OnRemovedObject -= HandleRemove;
                cardSocket.draggableIgnoreInterogations -= IgnoreDraggableCard;
            }
        }

        void HandleRecieve(object sender, DHDraggableObject dho)
        {
            // A sender whose name lacks key_socket is treated as the card socket.
            if ((sender as DHMonoBehaviour).name.Contains("key_socket"))
            {
                print("recieve key " + dho);
                SetSprites(keySprite);
            }
            else
            {
                print("recieve card " + dho);
                SetSprites(cardSprite);
            }
            // Hidden while in a socket, and shown again by HandleRemove.
            dho.Sprites.MainSprite.enabled = false;
        }

        void HandleRemove(object sender, DHDraggableObject dho)
        {
            if ((sender as DHMonoBehaviour).name.Contains("key_socket"))
            {
                print("remove key " + dho);
                SetSprites(keySprite, false);
            }
            else
            {
                print("remove card " + dho);
                SetSprites(cardSprite, false);
            }
            dho.Sprites.MainSprite.enabled = true;
        }
    }
}
