/*
 * Lays out objects dropped into the DHSocket on this object onto a fixed list of transforms, one
 * per object in arrival order, and repacks them when one is destroyed.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEOrderedSocketPositions : DHMonoBehaviour
    {
        public Transform[] positions;

        DHSocket socket;

        private IEnumerator Start()
        {
            socket = GetComponent<DHSocket>();

            socket.OnReceivedObject += HandleReceivedObject;

            yield return null;
        }

        private void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                // Only the position at index Count - 1 is used, so the third object goes to
                // positions[2]; once Count exceeds positions.Length, the object stays where it was
                // dropped.
                if (i == socket.Count - 1)
                {
                    PlaceObject(draggable, positions[i]);
                }
            }
        }

        private void PlaceObject(DHDraggableObject draggable, Transform position)
        {
            draggable.WorldPosition = position.position;
            draggable.transform.localRotation = position.localRotation;
            draggable.Scale = position.localScale;

            // Removing the handler before adding it keeps a single subscription when an object is
            // placed again.
            draggable.OnDestroyEvent -= HandleDestroyEvent;
            draggable.OnDestroyEvent += HandleDestroyEvent;
        }

        private void HandleDestroyEvent(object sender)
        {
            int slot = 0;
            for (int i = 0; i < socket.DraggablesList.Count; i++)
            {
                // The remaining objects shift down in list order: with A, B and C and B destroyed,
                // A takes slot 0 and C takes slot 1.
                if (ReferenceEquals(socket.DraggablesList[i], sender))
                {
                    continue;
                }

                PlaceObject(socket.DraggablesList[i], positions[slot]);
                slot++;

                if (slot >= positions.Length)
                {
                    return;
                }
            }
        }
    }
}
