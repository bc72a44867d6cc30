/*
 * Swaps the object's main sprite and its Z rotation among three looks (drag, ground and in-socket)
 * in response to pointer and socket events inherited from DHInteractive. Every swap goes through
 * SetMainSprite, which refreshes the physics colliders and moves the object vertically so the
 * sprite's bottom edge stays where it was. The sockets list decides which socket tags get the
 * in-socket look. When noStackInGivenSockets is set, the same list also switches the stackable's
 * canStack flag as the object enters or leaves such a socket. Start caches the sprites, physics
 * and stackable references that the handlers use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Custom;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHESpriteManager : DHInteractive
    {
        [Header("On Drag")]
        public Sprite onDrag;
        public float onDragRotation;

        [Header("On Ground")]
        public Sprite onGround;
        public float onGroundRotation;

        [Header("In Socket")]
        public Sprite inSocket;
        public float inSocketRotation;

        /// <summary>
        /// Socket tags that select the in-socket sprite and that are checked on pointer-up and for
        /// the stacking lock; Contains is called on this list directly, so it has to be assigned.
        /// </summary>
        public List<DHTagsDefinitions.SensitiveType> sockets;
        public bool noStackInGivenSockets;

        DHSprites sprites;
        DHPhysics physics;
        Dollhouse.Extensions.DHEStackable stackable;

        IEnumerator Start()
        {
            sprites = GetComponentInChildren<DHSprites>();
            physics = GetComponent<DHPhysics>();
            stackable = GetComponent<Dollhouse.Extensions.DHEStackable>();
            // When the draggable raises OnDestroyEvent, the in-socket look is applied through
            // DestroyHandler.
            if (GetComponent<DHDraggableObject>())
            {
                GetComponent<DHDraggableObject>().OnDestroyEvent += DestroyHandler;
            }
            // The single yield only makes Start a coroutine; all the setup has already run before
            // it.
            yield return null;
        }

        void DestroyHandler(object sender)
        {
            SetMainSprite(inSocket, inSocketRotation);
        }

        void OnDestroy()
        {
            if (GetComponent<DHDraggableObject>())
            {
                GetComponent<DHDraggableObject>().OnDestroyEvent -= DestroyHandler;
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            SetMainSprite(onDrag, onDragRotation);

        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            //if we are on a non-restrictive socket -> remain restrictive sprite
            //or if we directly are in that socket-> same thing
            if (null != transform.parent && null != transform.parent.GetComponent<Dollhouse.Extensions.DHEStackable>())
            {
                return;
            }
            else if (null != transform.parent)
            {
                // GetComponentInParent searches upward from this object, itself included; a listed
                // socket tag keeps the in-socket sprite.
                DHSocket currentSocket = transform.GetComponentInParent<DHSocket>();
                if (null != currentSocket && sockets.Contains(currentSocket.socketTag))
                {
                    return;
                }
            }
            // Any other case falls back to the ground look, whether there is no parent or the
            // socket is not listed.
            SetMainSprite(onGround, onGroundRotation);
            
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (sockets.Contains(socket.socketTag))
            {
                SetMainSprite(inSocket, inSocketRotation);
            }
            if(noStackInGivenSockets && null != stackable)
            {
                // Reads the tag from the direct parent's DHSocket, so the object is expected to be
                // parented to the socket by the time this event arrives.
                DHSocket par = transform.parent.GetComponent<DHSocket>();
                if (sockets.Contains(par.socketTag))
                {
                    stackable.canStack = false;
                }
            }
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            // Stacking is turned back on after any removal, whichever socket the object left.
            if(noStackInGivenSockets && null != stackable)
            {
                    stackable.canStack = true;
            }
        }

        void SetMainSprite(Sprite newSprite, float newRotation)
        {
            if (null == sprites || null == sprites.mainSprite)
                return;

            //get the bottom of the sprite
            float yDiffBottom = 0f;
            // The old bottom edge is recorded before any change. Example: an old bottom of 0.2 and
            // a new sprite bottom of -0.3 give 0.2 - (-0.3) = 0.5, so the object is raised by 0.5
            // and the new bottom lands where the old one was.
            yDiffBottom = sprites.mainSprite.sprite.bounds.min.y;

            //if we are stackableParent don't allow sprite change
            if (null != stackable && stackable.stack.Count > 0)
                return;

            // A null sprite keeps the current image, but the rotation, collider refresh and bottom
            // correction still run.
            if (null != newSprite)
            {
                sprites.mainSprite.sprite = newSprite;
            }
            sprites.mainSprite.transform.localEulerAngles = new Vector3(0, 0, newRotation);



            // The colliders are rebuilt only after the sprite and rotation change, so they match
            // the new image.
            physics.UpdateDragCollider(true, false);
            physics.UpdateDragCollider(false, true);
            physics.UpdateDragCollider(true, true);
            physics.UpdateSupportCollider();



            yDiffBottom -= sprites.mainSprite.sprite.bounds.min.y;
            WorldPositionY += yDiffBottom;

        }




    }
}
