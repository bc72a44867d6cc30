/*
 * A teleporter that moves the character from a pod socket to a chosen destination. The left and
 * right buttons cycle through sprites' children, showing only the selected one. A teleporter click
 * plays a frame-by-frame animation from animationSprites' children, then moves the pod's first
 * draggable into the socket under the chosen destination and changes room. Clicking again during
 * the animation cancels it.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using System.Collections.Generic;

namespace Dollhouse.Extensions

{
    public class DHETeleporter : DHMonoBehaviour
    {
        public DHSocket spacePodInteriorSock;
        public Transform sprites;
        public DHClickableObject teleporterClick;
        public Transform animationSprites;
        public DHClickableObject left;
        public DHClickableObject right;
        public float animSpeed = 0.1f;
        /// <summary>
        /// Index of the selected child of sprites, kept in the range 0 to childCount - 1 by the
        /// arrow handlers.
        /// </summary>
        public int curr;
        public AudioClip teleportSound;
        public DHAudioController ac;
        public bool animationIsPlaying = false;


        void Start()
        {


            left.OnPointerDown += HandleLeftDown;
            right.OnPointerDown += HandleRightDown;
            teleporterClick.OnPointerDown += HandleTeleport;

            ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(teleportSound, false, true, transform);

            ac.LockZToCamera = true;

            // If animationIsPlaying is already set at start, the teleport is finished at once
            // without the animation: frames hidden, draggable moved, room changed.
            if (animationIsPlaying == true)
            {
                DisableAllAnimation();

                DHDraggableObject draggable = spacePodInteriorSock.DraggablesList[0];
                spacePodInteriorSock.DiscardAll();

                // The draggable's own socket tag that matches the destination socket's tag is
                // passed to Receive.
                DHSocketTag tempTag = draggable.ContainsSocketTag(sprites.GetChild(curr).GetComponentInChildren<DHSocket>().socketTag);

                bool result = sprites.GetChild(curr).GetComponentInChildren<DHSocket>().Receive(draggable, tempTag);

                // The collider is turned back on only when the destination accepts the draggable.
                if (result == true)
                {
                    draggable.GetComponent<DHPhysics>().DraggableCollider.enabled = true;
                }

                sprites.GetChild(curr).GetComponentInChildren<DHRoomNavigator>().ChangeRoom(true, false);

                animationIsPlaying = false;
            }
        }

        private void HandleTeleport(object sender, Vector2 position)
        {
            // Nothing happens when the pod socket is empty, so PlayAnimation always has a first
            // draggable to take.
            if (spacePodInteriorSock.Count > 0)
            {
                if (animationIsPlaying == false)
                {
                    animationSprites.gameObject.SetActive(true);
                    StartCoroutine(PlayAnimation());
                    ac.Play();
                }
                else
                {
                    // Cancelling stops the coroutine part-way, so the character's collider is
                    // re-enabled and the frames hidden here, since PlayAnimation will not do it.
                    StopAllCoroutines();
                    ac.Stop();
                    animationIsPlaying = false;
                    spacePodInteriorSock.GetComponentInChildren<DHECharacterController>().GetComponent<DHPhysics>().DraggableCollider.enabled = true;
                    DisableAllAnimation();
                }
            }
        }

        private void HandleLeftDown(object sender, Vector2 position)
        {
            sprites.GetChild(curr).GetComponent<SpriteRenderer>().enabled = false;

            // Wraps around. Example with 3 children: curr 0 becomes 2.
            if (curr - 1 < 0)
            {
                curr = sprites.childCount - 1;
            }
            else
            {
                curr--;
            }

            sprites.GetChild(curr).GetComponent<SpriteRenderer>().enabled = true;
        }

        private void HandleRightDown(object sender, Vector2 position)
        {
            sprites.GetChild(curr).GetComponent<SpriteRenderer>().enabled = false;

            // Wraps around. Example with 3 children: curr 2 becomes 0.
            if (curr < sprites.childCount - 1)
            {
                curr++;
            }
            else
            {
                curr = 0;
            }

            sprites.GetChild(curr).GetComponent<SpriteRenderer>().enabled = true;
        }

        IEnumerator PlayAnimation()
        {


            animationIsPlaying = true;
            // The character's collider stays off for the whole animation so it cannot be dragged
            // out of the pod mid-teleport.
            spacePodInteriorSock.GetComponentInChildren<DHECharacterController>().GetComponent<DHPhysics>().DraggableCollider.enabled = false;

            // Shows each frame for animSpeed seconds in child order. Example: 4 frames at 0.1 take
            // about 0.4 s before the move.
            int tempcurr = 0;
            animationSprites.GetChild(tempcurr).gameObject.SetActive(true);
            yield return new WaitForSeconds(animSpeed);
            while (tempcurr + 1 < animationSprites.childCount)
            {
                animationSprites.GetChild(tempcurr).gameObject.SetActive(false);
                tempcurr++;
                animationSprites.GetChild(tempcurr).gameObject.SetActive(true);

                yield return new WaitForSeconds(animSpeed);
            }
            animationSprites.GetChild(tempcurr).gameObject.SetActive(false);
            animationSprites.gameObject.SetActive(false);
            // The draggable is taken before DiscardAll empties the socket.
            DHDraggableObject draggable = spacePodInteriorSock.DraggablesList[0];
            spacePodInteriorSock.DiscardAll();

            DHSocketTag tempTag = draggable.ContainsSocketTag(sprites.GetChild(curr).GetComponentInChildren<DHSocket>().socketTag);

            if (sprites.GetChild(curr).GetComponentInChildren<DHSocket>().Receive(draggable, tempTag))
            {
                ((DHDraggableObject)draggable).GetComponent<DHPhysics>().DraggableCollider.enabled = true;
            }
            animationIsPlaying = false;
            sprites.GetChild(curr).GetComponentInChildren<DHRoomNavigator>().ChangeRoom(true, false);
        }

        private void DisableAllAnimation()
        {
            for (int i = 0; i < animationSprites.childCount; i++)
            {
                animationSprites.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
