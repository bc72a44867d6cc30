/*
 * Gift box that shows either its wrapper or its gift, and reveals the gift when it is received
 * into a character's left-hand or right-hand socket. The reveal runs as a coroutine: after a delay
 * it hides the wrapper, optionally spawns a particle effect drawn just above the box, then shows
 * the gift. Drag and support colliders are rebuilt after each change in visibility, so they fit
 * whichever child is active.
 */
using Dollhouse.Core;

using System.Collections.Generic;
using UnityEngine;

using MovementEffects;

namespace Dollhouse.Extensions
{
    public class DHEGiftBox : DHInteractive
    {
        public GameObject wraper;
        public GameObject gift;

        public GameObject particle;

        /// <summary>
        /// Read in Start to choose which child shows. The coroutine sets it, so later hand sockets
        /// do not reveal again.
        /// </summary>
        public bool revealed;
        
        private void Start()
        {
            if (revealed == true)
            {
                wraper.SetActive(false);
                gift.SetActive(true);
            }
            else
            {
                wraper.SetActive(true);
                gift.SetActive(false);
            }

            // Rebuilt after the children are toggled, so the colliders fit whichever child is now
            // visible.
            GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
            GetObject<DHDraggableObject>().Physics.UpdateSupportCollider();
        }
        private IEnumerator<float> YReveal(float delay)
        {
            yield return Timing.WaitForSeconds(delay);

            revealed = true;
            wraper.SetActive(false);

            if (particle != null)
            {
                var part = Instantiate(particle);
                // The cast to Vector2 drops z, so the effect is placed at z 0.
                part.transform.position = (Vector2)WorldPosition;
                var ps = part.GetComponent<ParticleSystem>();

                if (ps != null)
                {
                    // One above the box's sorting order, on the interactive layer, so the
                    // particles draw over it. For example, a box at order 10 puts the particles at
                    // 11.
                    var snum = GetObject<DHDraggableObject>().SortingOrder + 1;
                    var renderers = ps.GetComponentsInChildren<Renderer>();

                    for(int i = 0, c = renderers.Length; i < c; i++)
                    {
                        renderers[i].sortingOrder = snum;
                        renderers[i].sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
                    }

                    ps.Play();
                    // A short pause lets the effect start before the gift appears.
                    yield return Timing.WaitForSeconds(0.1f);
                }
            }

            gift.SetActive(true);
            GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
            GetObject<DHDraggableObject>().Physics.UpdateSupportCollider();
        }
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            
            if(!revealed)
            {
                // Expected tags are built as the Default prefix plus the enum name, then compared
                // with the socket tag's ToString.
                if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand.ToString() ||
                    socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand.ToString())
                {
                    Timing.RunCoroutine(YReveal(0.3f));
                }
            }
        }
    }
}
