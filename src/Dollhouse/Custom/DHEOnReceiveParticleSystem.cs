/*
 * Plays a child particle effect while this object sits in a socket whose tag is in mySockets, and
 * keeps the particle renderer drawn one sorting order above whatever it follows. On receive, it
 * copies the socket's sorting and subscribes to the nearest DHDraggableObject found from its
 * parent upward, so dragging that ancestor updates the sorting too. Removal from a listed socket
 * unsubscribes and stops the effect. Dragging this object itself uses its own draggable's sorting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHEOnReceiveParticleSystem : DHInteractive
    {
        public List<DHTagsDefinitions.SensitiveType> mySockets;
        private Extensions.DHEInstantiateParticleSystem myPs;
        private ParticleSystemRenderer myParticleRenderer;
        private DHDraggableObject myDraggable;

        IEnumerator Start()
        {
            // GetComponentInChildren also checks this object itself. The renderer is looked up
            // once here and reused by UpdateMe.
            myPs = GetComponentInChildren<Extensions.DHEInstantiateParticleSystem>();
            myParticleRenderer = myPs.ParticleSystem.GetComponent<ParticleSystemRenderer>();
            myDraggable = GetComponent<DHDraggableObject>();
            yield return null;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (mySockets.Contains(socket.socketTag))
            {
                if (null != transform.parent.GetComponentInParent<DHDraggableObject>())
                {
                    transform.parent.GetComponentInParent<DHDraggableObject>().OnPointerDrag += ParentPointerDrag;
                }
                if (myPs)
                {
                    myPs.ParticleSystem.Play();
                }
                UpdateMe(socket.SortingOrder, socket.SortingLayerID);
            }
        }

        void ParentPointerDrag(object sender2, Vector2 position)
        {
            // The sender is the ancestor draggable that raised OnPointerDrag, as subscribed in
            // OnOverSocketRecieve.
            DHDraggableObject myDraggableFromParent = (DHDraggableObject)sender2;
            UpdateMe(myDraggableFromParent.SortingOrder, myDraggableFromParent.SortingLayerID);
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);
            if (mySockets.Contains(socket.socketTag))
            {
                if (null != transform.parent.GetComponentInParent<DHDraggableObject>())
                {
                    transform.parent.GetComponentInParent<DHDraggableObject>().OnPointerDrag -= ParentPointerDrag;
                }
                if (myPs && myPs.ParticleSystem.isPlaying)
                {
                    myPs.ParticleSystem.Stop();
                }
            }
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            base.OnPointerDrag(sender, position);
            UpdateMe(myDraggable.SortingOrder, myDraggable.SortingLayerID);
        }

        void UpdateMe(int sortOrder, int sortingLayerID)
        {
            // Adding 1 draws the particles over sprites at the same order, so socket order 5 gives
            // 6.
            myParticleRenderer.sortingOrder = sortOrder + 1;
            myParticleRenderer.sortingLayerID = sortingLayerID;
        }

    }
}
