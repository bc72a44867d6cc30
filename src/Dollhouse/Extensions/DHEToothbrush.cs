/*
 * A draggable toothbrush that lines up with a character's mouth socket and, after hovering there
 * long enough, starts a brushing loop with sound and an optional toothpaste particle. The base
 * hover callbacks route to HandleEnter, HandleHold and HandleExit. The hold handler rotates and
 * may mirror the sprite, then shifts the object so BrushPoint sits on the socket. The canBrush
 * flag is shared state: hold clears it to start YBrush once, and exit, enter and pointer-up set it
 * again, which ends that coroutine's loop. Start must run before the handlers because they use the
 * cached draggable and audio controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEToothbrush : DHInteractive
    {

        /// <summary>
        /// Chooses which side's rotation and mirror settings HandleHold applies at the mouth.
        /// </summary>
        public bool left = true;
        public float leftSideRotate;
        public bool leftMirror;
        public float rightSideRotate;
        public bool rightMirror;
        /// <summary>
        /// Offset of the bristle tip from the object's position, before flip and rotation;
        /// BrushPoint turns it into a world point.
        /// </summary>
        public Vector2 brushLocation;
        /// <summary>
        /// Threshold compared against the draggable's TimeHoverSocket before a brushing session
        /// starts.
        /// </summary>
        public float brushDelay = 1.2f;
        /// <summary>
        /// Used only by the gizmo, as half the width of the red bar drawn around BrushPoint.
        /// </summary>
        public float brushLength = 0.5f;

        [Header("Char mouth socket")]
        public DHTagsDefinitions.SensitiveType mouthSocket;
        /// <summary>
        /// Angular rate of the sine shake in YBrush; each frame adds at most 0.2 units of
        /// horizontal offset.
        /// </summary>
        public float brushSpeed = 10.0f;
        /// <summary>
        /// False while a brushing session runs, which keeps HandleHold from restarting it on every
        /// hold frame.
        /// </summary>
        bool canBrush = true;

        DHDraggableObject dho;
        /// <summary>
        /// Lazy lookup so BrushPoint also works before Start has run, as in the editor gizmo.
        /// </summary>
        public DHDraggableObject Draggable
        {
            get
            {
                if (dho == null)
                {
                    dho = GetObject<DHDraggableObject>();
                }
                return dho;
            }
        }

        public GameObject toothpasteParticle;
        GameObject tempPart;

        public AudioClip brushSound;
        DHAudioController aud;
        void Start()
        {
            dho = GetObject<DHDraggableObject>();
            dho.OnEndResetRotation += HandleResize;
            // Sets up a looping positional sound that follows the sprite; it is stopped here and
            // only played from YBrush.
            aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(brushSound, true, false, null);
            if (aud != null)
            {
                aud.Loop = true;
                aud.is3D = true;
                aud.Parent = dho.Sprites.transform;
                aud.Distance = 21f;
                aud.MaxDistance = 26f;
                aud.Spread = .5f;
                aud.LockZToCamera = true;
                aud.Rolloff = (int)AudioRolloffMode.Custom;
                aud.Stop();
            }

        }

        /// <summary>
        /// Mirrors the x offset when the sprite is flipped, rotates it by the sprite's local
        /// rotation, then adds the world position. Example: brushLocation (0.3, 0.1) with flipX and
        /// rotation 90 becomes (-0.3, 0.1), rotates to (-0.1, -0.3), then has the position added.
        /// </summary>
        public Vector2 BrushPoint
        {
            get
            {
                Vector3 v;
                if (Draggable.Sprites.MainSprite.flipX)
                {
                    v = new Vector3(-brushLocation.x, brushLocation.y, 0f);
                }
                else
                {
                    v = new Vector3(brushLocation.x, brushLocation.y, 0f);
                }

                v = Quaternion.Euler(0f, 0f, Draggable.Sprites.LocalRotation) * v;
                v += (Vector3)WorldPosition3;
                return v;
            }
        }

        IEnumerator YBrush()
        {

            Vector2 startPos = WorldPosition + new Vector2(-.5f, 0f);
            Vector2 endPos = WorldPosition + new Vector2(.5f, 0f);
            if (aud != null)
            {
                aud.Play();
            }
            // Runs until canBrush is set true again, each frame adding sin(brushSpeed * time) / 5
            // to x for a side-to-side shake.
            while (!canBrush)
            {
                dho.WorldPosition += new Vector2(Mathf.Sin(brushSpeed * Time.time) / 5f, 0f);
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Subscribed to OnEndResetRotation in Start, so the drag and support colliders are rebuilt
        /// after the rotation is reset.
        /// </summary>
        void HandleResize(object sender)
        {
            dho.Physics.UpdateDragCollider(true, true);
            dho.Physics.UpdateSupportCollider();
        }

        void HandleHold(object sender, DHHovering hover)
        {

            // Sockets are matched by tag name, so any hover tag with the same name as mouthSocket
            // counts as the mouth.
            if (hover.hoverTag.name == mouthSocket.name)
            {
                if (left)
                {
                    if (leftMirror)
                        dho.Sprites.SetMirror(DHSocketTag.FlipDirection.FlipX);

                    dho.Sprites.LocalRotation = leftSideRotate;

                }
                else
                {
                    if (rightMirror)
                        dho.Sprites.SetMirror(DHSocketTag.FlipDirection.FlipX);

                    dho.Sprites.LocalRotation = rightSideRotate;

                }
                // Shifts the object by the gap between the socket and BrushPoint so the bristles
                // land on the mouth. It runs after the rotation is set, so BrushPoint already
                // reflects that rotation. It repeats on every hold frame, including while
                // brushing.
                dho.WorldPosition = (hover.WorldPosition - (Vector2)BrushPoint) + dho.WorldPosition;
            }
            if (canBrush == true)
            {
                if (hover.hoverTag.name == mouthSocket.name)
                {
                    // Before a new session begins, the sound is reset and any earlier particle
                    // instance is destroyed.
                    if (dho.TimeHoverSocket > brushDelay)
                    {
                        StopCoroutine("YBrush");
                        if (aud != null)
                        {
                            aud.Stop();
                        }
                        canBrush = false;
                        StartCoroutine(YBrush());

                        if (tempPart != null)
                        {
                            Destroy(tempPart);
                        }
                        if (toothpasteParticle != null)
                        {
                            tempPart = Instantiate(toothpasteParticle) as GameObject;
                            tempPart.transform.position = hover.WorldPosition3;
                            // Parented to the socket's parent, so the effect follows that object
                            // rather than the brush.
                            tempPart.transform.parent = hover.transform.parent;
                            ParticleSystem ps = tempPart.GetComponent<ParticleSystem>();
                            Renderer r = ps.GetComponent<Renderer>();
                            ps.Play();
                        }
                    }
                }
            }
        }

        void HandleExit(object sender, DHHovering socket)
        {
            canBrush = true;
            if (aud != null)
            {
                aud.Stop();
            }
            StopCoroutine("YBrush");
            // Undoes the mouth pose: no mirror, and the draggable's own rotation.
            dho.Sprites.SetMirror(DHSocketTag.FlipDirection.None);
            dho.Sprites.LocalRotation = dho.draggableRotation;
            if (tempPart != null)
            {
                Destroy(tempPart);
            }
        }

        void HandleEnter(object sender, DHHovering socket)
        {
            canBrush = true;
            dho.Sprites.SetMirror(DHSocketTag.FlipDirection.None);
        }
        protected override void OnOverHoverExit(object sender, DHHovering hover)
        {
            base.OnOverHoverExit(sender, hover);
            HandleExit(sender, hover);
        }
        protected override void OnOverHoverEnter(object sender, DHHovering hover)
        {
            print(hover.name);
            base.OnOverHoverEnter(sender, hover);
            HandleEnter(sender, hover);
        }
        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            base.OnOverHoverHold(sender, hover);
            HandleHold(sender, hover);
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
        }

        /// <summary>
        /// Releasing ends brushing the same way leaving the socket does, but leaves the mirror and
        /// rotation as they are.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            canBrush = true;
            if (aud != null)
            {
                aud.Stop();
            }
            StopCoroutine("YBrush");
            if (tempPart != null)
            {
                Destroy(tempPart);
            }
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }
        /// <summary>
        /// A blue dot marks BrushPoint; a red bar spans brushLength on each side, with small ticks
        /// at both ends.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(BrushPoint, 0.03f);
            Gizmos.color = Color.red;
            Gizmos.DrawCube(BrushPoint, new Vector3(brushLength * 2f, 0.01f));
            Gizmos.DrawCube(BrushPoint - new Vector2(brushLength, 0f), new Vector3(0.01f, 0.03f));
            Gizmos.DrawCube(BrushPoint + new Vector2(brushLength, 0f), new Vector3(0.01f, 0.03f));
        }
    }
}
